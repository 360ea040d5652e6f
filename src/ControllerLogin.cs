/*
 * Login panel: it exposes the typed user, the password and the keep-logged toggle, and it connects
 * four buttons to the caller's actions. Validate checks the inputs locally, and SetDefault clears
 * them each time the panel is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerLogin : ControllerCanvasWithError
{
    private const string INVALID_USER     = "Invalid CEEKER ID or Email";
    private const string INVALID_PASSWORD = "Invalid Password";

    [SerializeField] private Button _faceboook;
    [SerializeField] private Button _forgotPassword;
    [SerializeField] private Button _login;
    [SerializeField] private Button _signUp;
    [SerializeField] private Toggle _keepLogged;
    [SerializeField] protected InputField _user;
    [SerializeField] protected InputField _password;

    public bool    KeepLogged => _keepLogged.isOn;
    public string UserEmail  => _user.text;
    public string Password   => _password.text;

    public void Subscribe(UnityAction faceboook, UnityAction forgotPassword, UnityAction login, UnityAction signUp)
    {

        _faceboook.onClick.AddListener(faceboook);
        _forgotPassword.onClick.AddListener(forgotPassword);
        _login.onClick.AddListener(login);
        _signUp.onClick.AddListener(signUp);
    }

    public override void UnSubscribe()
    {
        _faceboook.onClick.RemoveAllListeners();
        _forgotPassword.onClick.RemoveAllListeners();
        _login.onClick.RemoveAllListeners();
        _signUp.onClick.RemoveAllListeners();
        
    }

    /// <summary>
    /// base.SetDefault hides any earlier error. Keep-logged then goes back to on, and both fields
    /// are cleared.
    /// </summary>
    public override void SetDefault()
    {
        base.SetDefault();
        _keepLogged.isOn = true;
        _user.text     = string.Empty;
        _password.text = string.Empty;
    }

    /// <summary>
    /// Returns true only when both fields are non-empty. When the user field is empty, error gets
    /// the user message even if the password is also empty; otherwise an empty password gives the
    /// password message. On success, error is left as the caller passed it.
    /// </summary>
    public bool Validate(ref string error)
    {
        bool isValidUser = !string.IsNullOrEmpty(_user.text);
        bool isValidPassword = !string.IsNullOrEmpty(_password.text);

        if (!isValidUser)
        {
            error = INVALID_USER;
        }
        else if (!isValidPassword)
        {
            error = INVALID_PASSWORD;
        }
        return isValidUser && isValidPassword;
    }
}
