/*
 * Sets up the hall scene. It fetches the initial room, switches to landscape, switches the camera
 * mode, loads posters into the poster controller, rebakes the reflection probe and starts an ad
 * video. Gaze is enabled only after that video is playing or has failed. A server error stops
 * setup early and sets a flag, and RunSceneLogic then sends the player back to the login scene.
 */
using System.Collections;
using GameControllers.Camera;
using GameControllers.Core.Controller;
using GameControllers.HallScene;
using GameControllers.HallScene.Posters;
using ServerCommunicationModels;
using UnityEngine;

namespace GameControllers.Scenes
{
    public class ControllerHallScene : SceneControllerBase
    {
        private bool _loadLoginScene;
        
        private Managers.ManagerServerCommunication _server;
        /// <summary>
        /// Looks up the shared server communication object on first use and caches it afterwards.
        /// </summary>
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
            yield return base.InitSceneLogic();

            yield return Server.GetInitialRoom();
            // On failure the rest of setup is skipped, and RunSceneLogic reads the flag.
            if (Server.IsError)
            {
                _loadLoginScene = true;
                yield break;
            }

            Screen.orientation = ScreenOrientation.LandscapeLeft;

            yield return new WaitForSeconds(1f);
            
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerCamera>().SwichModeAction();
            
            // Each poster result is passed to SetPosterContent, and the reflection probe is
            // rebaked only after this call has finished.
            yield return Server.LoadPosters(global::Core.GameSystem.ViewControllers.GetViewController<ControllerPosters>().SetPosterContent);
            
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerReflectionProbe>().Rebake();

            global::Core.GameSystem.ViewControllers.GetViewController<ControllerVideoPlayer>().
                Play("https://www.youtube.com/watch?v=RhFMIRuHAL4", ControllerVideoPlayer.VideoType.ADS);
            // The loop exits only when the player reports that it is playing or that an error
            // occurred.
            while (!global::Core.GameSystem.ViewControllers.GetViewController<ControllerVideoPlayer>().IsPlaying
                && !global::Core.GameSystem.ViewControllers.GetViewController<ControllerVideoPlayer>().IsError)
            {
                yield return null;
            }
            
            global::Core.GameSystem.ViewControllers.GetViewController<ControllerGaze>().GazeEnabled = true;
        }

        /// <summary>
        /// Relies on InitSceneLogic having finished so that _loadLoginScene is final. On success it
        /// shows the menu and allows movement.
        /// </summary>
        public override void RunSceneLogic()
        {
            if (_loadLoginScene)
            {
                global::Core.GameSystem.Scenes.LoadScene(SystemEnum.Scenes.LoginScene);
            }
            else
            {
                global::Core.GameSystem.ViewControllers.GetViewController<ControllerMenu>().SetVisibility(true);
                global::Core.GameSystem.ViewControllers.GetViewController<MovementController>().IsCanMoving = true;                
            }
        }
    }
}
