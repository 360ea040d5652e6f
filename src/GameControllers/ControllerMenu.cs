/*
 * Connects the hall menu's two gaze buttons in Init: stop looks up the video player controller at
 * the moment of the click, and sign out runs a coroutine that waits for the server call and
 * returns to the login scene only if that call did not fail. ChangeButtonState shows or hides only
 * the stop button.
 */
namespace GameControllers
{
    using System.Collections;

    using global::Core;
    using Core.Controller;

    using HallScene;
    using HallScene.View;

    using UnityEngine;

    /// <summary>
    /// The gaze menu of the hall: stop the video, sign out.
    /// </summary>
    public class ControllerMenu : SingletoneViewControllerBase
    {
        [SerializeField]
        private ViewTrigerButton _stop;
        [SerializeField]
        private ViewTrigerButton _signOut;

        public override void Init()
        {
            base.Init();
            _stop.AddListener(() => GameSystem.ViewControllers.GetViewController<ControllerVideoPlayer>().Stop());
            _signOut.AddListener(() => StartCoroutine(SignOut()));
        }

        public void ChangeButtonState(bool state)
        {
            _stop.SetVisibility(state);
        }

        private IEnumerator SignOut()
        {
            yield return GameSystem.ServerCommunication.SignOut();

            if (!GameSystem.ServerCommunication.IsError)
            {
                GameSystem.Scenes.LoadScene(SystemEnum.Scenes.LoginScene);
            }
        }
    }
}
