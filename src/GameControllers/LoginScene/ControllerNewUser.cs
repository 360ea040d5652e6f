/*
 * Sign-up panel. It clears its fields each time it is shown and toggles two gender markers.
 * Subscribe connects four buttons to caller actions. Validate checks the email format, a non-empty
 * user ID and a matching password confirmation, in that order, and reports the first failure. Only
 * the email and password are exposed to callers.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameControllers.LoginScene
{
    public class ControllerNewUser : ControllerCanvasWithError
    {
        /// <summary>
        /// The local part is dot-separated runs without spaces, brackets or some punctuation, or
        /// else a quoted string. After the @ comes a bracketed four-part number, or domain labels
        /// ending in two or more letters, so a domain with no dot fails.
        /// </summary>
        internal const string MAIL_REGEX = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";
        
        internal const string INVALID_USER_EMAIL = "Invalid email";
        private const string INVALID_USER_ID = "Invalid CEEKER ID";
        private const string CONFIRM_PASSWORD = "Please confirm password";
        
        [SerializeField] private Button   _loginFaceboook;
        [SerializeField] private Button   _showTerms;
        [SerializeField] private Button   _backToLogin;
        [SerializeField] private Button   _signUp;
        [SerializeField] private Button   _selectMaleButton;
        [SerializeField] private GameObject _maleGameObject;
        [SerializeField] private Button   _selectFemaleButton;
        [SerializeField] private GameObject _femaleGameObject;
        [SerializeField] private InputField _email;
        [SerializeField] private InputField _userID;
        [SerializeField] private InputField _password;
        [SerializeField] private InputField _confirmPassword;

        private Regex _regex = new Regex(MAIL_REGEX);
        
        public string UserEmail => _email.text;
        public string Password  => _password.text;

        /// <summary>
        /// The gender buttons are wired once here rather than in Subscribe, so UnSubscribe never
        /// removes them.
        /// </summary>
        public override void Init()
        {
            base.Init();
            
            _selectMaleButton.onClick.AddListener(SelectMale);
            _selectFemaleButton.onClick.AddListener(SelectFemale);
        }
        
        public override void SetDefault()
        {
            base.SetDefault();
            _email.text           = string.Empty;
            _userID.text          = string.Empty;
            _password.text        = string.Empty;
            _confirmPassword.text = string.Empty;
            // Every fresh showing starts with the male marker selected.
            SelectMale();
        }

        private void SelectMale()
        {
                _maleGameObject.SetActive(true);
                _femaleGameObject.SetActive(false);
        }

        private void SelectFemale()
        {
            _maleGameObject.SetActive(false);
            _femaleGameObject.SetActive(true);
        }

        public override void UnSubscribe()
        {
            _loginFaceboook.onClick.RemoveAllListeners();
            _showTerms.onClick.RemoveAllListeners();
            _backToLogin.onClick.RemoveAllListeners();
            _signUp.onClick.RemoveAllListeners();
        }

        public void Subscribe(UnityAction facebook, UnityAction showTerms, UnityAction signUp, UnityAction showLogin)
        {
            _loginFaceboook.onClick.AddListener(facebook);
            _showTerms.onClick.AddListener     (showTerms);
            _backToLogin.onClick.AddListener(showLogin);
            _signUp.onClick.AddListener         (signUp);
        }

        /// <summary>
        /// Error takes the message for the first failing check: email, then user ID, then password.
        /// When all three pass, error is left unchanged.
        /// </summary>
        public bool Validate(ref string error)
        {
            Match match = _regex.Match(_email.text);
            bool  isValidUserID          = !string.IsNullOrEmpty(_userID.text);
            // Fails on an empty password, or when the confirmation differs in any character, case
            // included.
            bool  isValidPassword        = !string.IsNullOrEmpty(_password.text) && _password.text.Equals(_confirmPassword.text);

            if (!match.Success)
            {
                error = INVALID_USER_EMAIL;
            }
            else if (!isValidUserID)
            {
                error = INVALID_USER_ID;
            }
            else if (!isValidPassword)
            {
                error = CONFIRM_PASSWORD;
            }

            return match.Success && isValidUserID && isValidPassword;
        }
    }
}
