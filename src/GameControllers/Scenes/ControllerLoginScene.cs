/*
 * Runs the login scene as a set of panels, one of them current at a time. Each Show method
 * detaches the current panel's buttons, wires the target panel to this class's handlers and starts
 * a cross-fade, and _current changes only after the fade ends. Button handlers validate locally,
 * lock the panel and run server coroutines. On error they unlock the panel and show the message;
 * on success they move to another panel or load the hall scene.
 */
using System.Collections;
using GameControllers.Camera;
using GameControllers.Core.Controller;
using GameControllers.LoginScene;
using ServerCommunicationModels;
using UnityEngine;
using UnityEngine.Events;

namespace GameControllers.Scenes
{
    public class ControllerLoginScene : SceneControllerBase
    {
        /// <summary>
        /// Applied to each half of a switch, so fade-out plus fade-in takes about one second.
        /// </summary>
        private const float ANIMATION_DURATION = 0.5f;

        [SerializeField] private ControllerAccessCodePopUp _accessCodePopUp;
        [SerializeField] private ControllerResetDone       _resetDone;
        [SerializeField] private ControllerResetPassword   _resetPassword;
        [SerializeField] private ControllerNewUser         _newUser;
        [SerializeField] private ControllerPromoCode       _promoCode;
        [SerializeField] private ControllerLogin           _login;
        [SerializeField] private ControllerTerms           _terms;

        /// <summary>
        /// The panel whose listeners are live; the next UnSubscribe call targets it.
        /// </summary>
        private ControllerCanvasGroupBase _current;

        private Managers.ManagerServerCommunication _server;
        private Managers.ManagerServerCommunication Server
        {
            get
            {
                if (_server == null) { _server = global::Core.GameSystem.ServerCommunication; }

                return _server;
            }
        }

        public override IEnumerator InitSceneLogic()
        {
            // The scene runs in portrait, out of VR mode and without gaze input.
            if (global::Core.GameSystem.ViewControllers.GetViewController<ControllerCamera>().VRModeEnabled)
            {
                global::Core.GameSystem.ViewControllers.GetViewController<ControllerCamera>().SwichModeAction();
            }
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerGaze>().GazeEnabled = false;

            Screen.orientation = ScreenOrientation.Portrait;
            
            InitScene();
            yield return null;
        }

        private void InitScene()
        {
            _accessCodePopUp.HideImmediately();
            _resetDone.HideImmediately();
            _resetPassword.HideImmediately();
            _newUser.HideImmediately();
            _promoCode.HideImmediately();
            _terms.HideImmediately();

            // The login panel is the one panel not hidden here, and it starts out as current with
            // its fields reset.
            _current = _login;
            _login.SetDefault();
            _login.Subscribe(LoginFacebook, ShowForgotPassword, Login, ShowSignUp);
        }

        public override void RunSceneLogic()
        {
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerGaze>().GazeEnabled = false;
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerMenu>().SetVisibility(false);
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerVRSwitch>().SetVisibility(false);
        }

        #region Navigation

        private void ShowSignUp()
        {
            // Detaching first stops the outgoing panel's buttons from firing while it fades out.
            _current.UnSubscribe();
            _newUser.Subscribe(LoginFacebook, ShowTerms, SignUp, ShowLogin);

            StartCoroutine(ShowCanvasCoroutine(_newUser));
        }

        private void ShowForgotPassword()
        {
            _current.UnSubscribe();
            _resetPassword.Subscribe(ResetPassword, ShowLogin, ShowSignUp);
            StartCoroutine(ShowCanvasCoroutine(_resetPassword));
        }

        private void ShowLogin()
        {
            _current.UnSubscribe();
            _login.Subscribe(LoginFacebook, ShowForgotPassword, Login, ShowSignUp);
            StartCoroutine(ShowCanvasCoroutine(_login));
        }

        private void ShowTerms()
        {
            // Opens the terms page in the system browser; the panels and their listeners stay as
            // they are.
            Application.OpenURL("https://www.norteza.com/terms");
        }

        private void ShowPromoCode()
        {
            _current.UnSubscribe();
            _promoCode.Subscribe(ShowAccessPromo, SubmitPromo, SkipPromo);
            StartCoroutine(ShowCanvasCoroutine(_promoCode));
        }

        private void ShowAccessPromo()
        {
            _current.UnSubscribe();
            // The pop-up's close button leads back to the promo-code panel.
            _accessCodePopUp.Subscribe(ShowPromoCode);
            StartCoroutine(ShowCanvasCoroutine(_accessCodePopUp));
        }

        private void ShowResetDone()
        {
            _current.UnSubscribe();
            _resetDone.Subscribe(ShowLogin);
            StartCoroutine(ShowCanvasCoroutine(_resetDone));
        }

        #endregion

        #region ButtonsClick

        private void SubmitPromo()
        {
            Debug.Log("SubmitPromo");
        }

        private void SkipPromo()
        {
            // Blocks further clicks on the promo-code panel while the hall scene loads.
            _promoCode.SetInteractable(false);
            global::Core.GameSystem.Scenes.LoadScene(SystemEnum.Scenes.HallScene);
        }

        private void LoginFacebook()
        {
            // The current panel stays locked until the login finishes or the user cancels it.
            _current.SetInteractable(false);
            if (!Facebook.Unity.FB.IsInitialized)
            {
                // The Facebook SDK has to be initialized before logging in, so the login runs from
                // the init callback.
                Facebook.Unity.FB.Init(() =>
                {
                    FBLogin();
                }, null);
            }
            else
            {
                Debug.LogWarning("FB is already initialized!");
                FBLogin();
            }
            
            Debug.Log("LoginFacebook");
        }

        private void FBLogin()
        {
            Debug.Log("FB authentiacation...");
            var perms = new System.Collections.Generic.List<string>() { "public_profile", "email", "user_friends" };
            Facebook.Unity.FB.LogInWithReadPermissions(
                perms, (Facebook.Unity.ILoginResult result) =>
            {
                Debug.Log("FB Authorized!\nLogging in...");
            
                // The user ID from the current access token is passed on as the server identity.
                // Otherwise the login was cancelled and the panel is unlocked.
                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    Debug.Log("FB Logged in!");
                    Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
                    StartCoroutine(LoginCoroutine(token.UserId));
                }
                else
                {
                    Debug.LogWarning("User canvelled login");
                    _current.SetInteractable(true);
                }
            });
        }

        private void ResetPassword()
        {
            // Validate overwrites this only on failure, and the message is then shown on the
            // panel.
            string error = string.Empty;
            if (_resetPassword.Validate(ref error))
            {
                _resetPassword.SetInteractable(false);
                StartCoroutine(ResetPasswordCoroutine());
            }
            else
            {
                _resetPassword.SetError(error);
            }
        }

        private void SignUp()
        {
            string error = string.Empty;
            if (_newUser.Validate(ref error))
            {
                _newUser.SetInteractable(false);
                StartCoroutine(SignUpCoroutine());
            }
            else
            {
                _newUser.SetError(error);
            }
        }

        private void Login()
        {
            string error = string.Empty;
            if (_login.Validate(ref error))
            {
                _login.SetInteractable(false);
                StartCoroutine(LoginCoroutine());
            }
            else
            {
                _login.SetError(error);
            }
        }

        #endregion


        #region Enumerators

        private IEnumerator ResetPasswordCoroutine()
        {
            yield return Server.ResetPassword(_resetPassword.Email);

            // An empty Error string counts as success here.
            if (string.IsNullOrEmpty(Server.Error))
            {
                ShowResetDone();
            }
            else
            {
                _resetPassword.SetInteractable(true);
                _resetPassword.SetError(Server.Error);
            }
        }

        private IEnumerator SignUpCoroutine()
        {
            yield return Server.SignUp(_newUser.UserEmail, _newUser.Password);
            
            if (Server.IsError)
            {
                _newUser.SetInteractable(true);
                _newUser.SetError(Server.Error);
            }
            else
            {
                // Returns to the login panel, where fields reset on fade-in, so the new user signs
                // in explicitly.
                ShowLogin();
            }
        }

        private IEnumerator LoginCoroutine(string fbId = "")
        {
            // An empty fbId means a normal email/password sign-in with the keep-logged flag. A
            // Facebook ID goes through the one-argument SignUp call instead.
            if (string.IsNullOrEmpty(fbId))
            {
                yield return Server.SignIn(_login.UserEmail, _login.Password, _login.KeepLogged);
            }
            else
            {
                yield return Server.SignUp(fbId);
            }

            if (Server.IsError)
            {
                _login.SetInteractable(true);
                _login.SetError(Server.Error);
            }
            else
            {
                global::Core.GameSystem.Scenes.LoadScene(SystemEnum.Scenes.HallScene);
            }
        }

        private IEnumerator ShowCanvasCoroutine(ControllerCanvasGroupBase newCanvas)
        {
            // Runs in sequence: the old panel fades out and deactivates before the new one
            // activates, resets through SetDefault and becomes interactable.
            yield return _current.ActivateCanvas(false, ANIMATION_DURATION);
            yield return newCanvas.ActivateCanvas(true, ANIMATION_DURATION);

            // Set only after both fades, so _current is still the old panel while the fades run.
            _current = newCanvas;
        }
        #endregion
    }
}
