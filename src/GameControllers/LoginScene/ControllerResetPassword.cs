/*
 * Backs the reset-password form: it exposes the typed email, wires its three buttons to actions
 * the caller supplies, removes all their listeners on UnSubscribe, and checks the email with the
 * same pattern and error text as the new-user form.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameControllers.LoginScene
{
    public class ControllerResetPassword : ControllerCanvasWithError
    {
        [SerializeField] private InputField _email;
        [SerializeField] private Button     _reset;
        [SerializeField] private Button     _backToLogin;
        [SerializeField] private Button     _signUp;

        private Regex _regex = new Regex(ControllerNewUser.MAIL_REGEX);

        public string Email => _email.text;

        public override void SetDefault()
        {
            base.SetDefault();
            _email.text = string.Empty;
        }

        public void Subscribe(UnityAction reset, UnityAction showLogin, UnityAction showSignUp)
        {
            _reset.onClick.AddListener(reset);
            _backToLogin.onClick.AddListener(showLogin);
            _signUp.onClick.AddListener(showSignUp);
        }

        public override void UnSubscribe()
        {
            // RemoveAllListeners drops every listener on these buttons, not only those that
            // Subscribe added.
            _reset.onClick.RemoveAllListeners();
            _backToLogin.onClick.RemoveAllListeners();
            _signUp.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// On a match error is left untouched, so the caller's previous value stays; on a mismatch
        /// it gets the new-user form's invalid-email message.
        /// </summary>
        public bool Validate(ref string error)
        {
            bool isValidEmail = _regex.Match(_email.text).Success;
            if (!isValidEmail)
            {
                error = ControllerNewUser.INVALID_USER_EMAIL;
            }

            return isValidEmail;
        }
    }
}
