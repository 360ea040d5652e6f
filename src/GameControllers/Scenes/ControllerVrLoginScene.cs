/*
 * Prepares the VR login scene. On initialization it hides the shared gaze input module and the
 * menu controller, turns on the scene's own event system, attaches a Keyboard.GazeFuse to the gaze
 * reticle's loading image, and moves the login canvas into world space, all before the base login
 * setup runs. A handler on SceneManager.activeSceneChanged undoes the swap when the active scene
 * changes and then unsubscribes itself, so these changes last only while this scene is active.
 */
using System.Collections;
using Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace GameControllers.Scenes
{
	public class ControllerVrLoginScene : ControllerLoginScene
	{
		#region [FIELDS]
        [SerializeField] private Canvas loginCanvas;        
        [SerializeField] private GameObject vrLoginSceneEventSystem;
        public Canvas canvasKeyboard;        
        private GazeInputModule _mainGaze;
        private ControllerMenu menuCtrl;
        private Image  _imgLoadGaze;                
        private Keyboard.GazeFuse _gazefuse;
        #endregion
        
        #region [RUNTIME]
        /// <summary>
        /// The handler is subscribed first so the restore runs on the next active-scene change. The
        /// gaze and menu controllers must be fetched before EnableCustomEventSystem, which
        /// dereferences both of them.
        /// </summary>
        public override IEnumerator InitSceneLogic()
		{
		    SceneManager.activeSceneChanged += OnSceneChanged;            
            var ctrlGase = GameSystem.ViewControllers.GetViewController<ControllerGaze>();
            _mainGaze = ctrlGase.GetGazeModule;
            _imgLoadGaze = ctrlGase.GetNortezaReticle._loadingImage;
            
            menuCtrl = GameSystem.ViewControllers.GetViewController<ControllerMenu>();                                   
            
            EnableCustomEventSystem(true);                    
            SwitchLoginCanvasToWorldSpace();
            
            yield return base.InitSceneLogic();
		}
        
        /// <summary>
        /// Gives the canvas a fixed 2560x1440 size at local z 1100 and raises the camera's far clip
        /// plane to 5000, so a canvas that far away is still drawn.
        /// </summary>
        private void SwitchLoginCanvasToWorldSpace()
        {
            loginCanvas.renderMode = RenderMode.WorldSpace;
            loginCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(2560f, 1440f);
            loginCanvas.transform.localPosition = new Vector3(0f, 14f, 1100f);
            loginCanvas.transform.localScale = Vector3.one;
            UnityEngine.Camera.main.farClipPlane = 5000f;
        }
        
        public override void RunSceneLogic()
		{
			
		}
		
		#endregion		                

        //region [INPUT FIELD PANEL LOGIC]
               
        private void EnableCustomEventSystem(bool enable)
        {                                                
            // With enable true, the shared gaze module and menu are hidden and the scene event
            // system is shown; with false, the reverse happens.
            _mainGaze.gameObject.SetActive(!enable);
            menuCtrl.gameObject.SetActive(!enable);
            
            if (vrLoginSceneEventSystem != null)
                vrLoginSceneEventSystem.gameObject.SetActive(enable);

            // Each enabling call adds a new GazeFuse component. Disabling turns off only the one
            // stored in _gazefuse and resets the reticle fill to zero.
            if (enable)
                _gazefuse = _imgLoadGaze.gameObject.AddComponent<Keyboard.GazeFuse>();
            else
            {
                _imgLoadGaze.fillAmount = 0f;
                _gazefuse.enabled = false;
            }
        }
		
		/// <summary>
		/// Runs once: it restores the shared gaze input and menu, then removes itself from the
		/// event.
		/// </summary>
		private void OnSceneChanged(Scene previous, Scene next)
		{
		    EnableCustomEventSystem(false);
		    SceneManager.activeSceneChanged -= OnSceneChanged;
		}
    }
}
