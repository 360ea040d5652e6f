/*
 * Holds the view controllers found in the loaded scene, keyed by concrete type. Singleton view
 * controllers are collected once in Init. Game view controllers and the single SceneControllerBase
 * are found again by RefreshManager after each scene load, which the scene loader calls before
 * RunSceneLogic. GetViewController checks the game dictionary first, then the singleton one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using GameControllers.Core;
using GameControllers.Core.Controller;
using UnityEngine;

namespace Managers
{
    public class ManagerViewControllers : IManager
    {
        private SceneControllerBase _sceneController;
        private readonly Dictionary<Type, GameViewControllerBase> _viewControllers = new Dictionary<Type, GameViewControllerBase>();
        private readonly Dictionary<Type, SingletoneViewControllerBase> _singletoneViewControllers = new Dictionary<Type, SingletoneViewControllerBase>();
        
        #region Init

        public void Init()
        {
            // FindObjectsOfType returns active objects only. Two controllers of the same concrete
            // type would make Add throw.
            var controllers = UnityEngine.Object.FindObjectsOfType(typeof(SingletoneViewControllerBase)) as SingletoneViewControllerBase[];
            if (controllers != null)
            {
                for (int i = 0; i < controllers.Length; i++)
                {
                    _singletoneViewControllers.Add(controllers[i].GetType(), controllers[i]);
                }
                // Init runs only after every controller is registered, so one controller's Init
                // can look up another.
                _singletoneViewControllers.ToList().ForEach(x => x.Value.Init());
            }
        }        
        #endregion

        #region [Manager Logic]

        /// <summary>
        /// Game controllers are registered and initialized before the scene controller's
        /// InitSceneLogic, so InitSceneLogic can fetch them.
        /// </summary>
        public IEnumerator RefreshManager()
        {            
            RefreshGameViewControllers();
            yield return RefreshSceneController();
        }

        private IEnumerator RefreshSceneController()
        {          
            _sceneController = UnityEngine.Object.FindObjectOfType(typeof(SceneControllerBase)) as SceneControllerBase;
            if (_sceneController != null)
            {
                yield return _sceneController.InitSceneLogic();
            }
            else
            {
                // A scene without a SceneControllerBase aborts the refresh, and with it the scene
                // load coroutine, at this point.
                throw new MissingComponentException("Missing Scene Controller Object! Pleace create game object and include your SceneController into current scene.");
            }
        }

        public void RunSceneLogic()
        {
            if (_sceneController != null)
                _sceneController.RunSceneLogic();
        }

        #endregion

        #region [Public API]
        /// <summary>
        /// Matches the exact registered type only. Asking for a base class returns null unless that
        /// exact class was itself registered.
        /// </summary>
        public T GetViewController<T>() where T : ViewControllerBase
        {
            System.Type controllerType = typeof(T);
            if (_viewControllers.ContainsKey(controllerType))
                return _viewControllers[controllerType] as T;
            if(_singletoneViewControllers.ContainsKey(controllerType))
                return _singletoneViewControllers[controllerType] as T;

            return null;
        }

        public bool TryGetViewController<T>(out T view) where T : ViewControllerBase
        {
            view = GetViewController<T>();
            return view != null;
        }

        public void EnableViewController<T>() where T : GameViewControllerBase
        {
            T viewCtrl;
            if (TryGetViewController(out viewCtrl))
                viewCtrl.Enable();
        }
        public void DisableViewController<T>() where T : GameViewControllerBase
        {
            T viewCtrl;
            if (TryGetViewController(out viewCtrl))
                viewCtrl.Disable();
        }
        
        /// <summary>
        /// With false, the controllers are only removed from the dictionary and Dispose is not
        /// called on them.
        /// </summary>
        public void RelaseGameViewControllers(bool isInvokeDisposeMethod = true)
        {
            if(isInvokeDisposeMethod)
                _viewControllers.ToList().ForEach(x => x.Value.Dispose());
            
            _viewControllers.Clear();
        }

        public void Dispose()
        {
            RelaseGameViewControllers();
            _singletoneViewControllers.ToList().ForEach(x => x.Value.Dispose());
            _singletoneViewControllers.Clear();
        }
        #endregion

        #region [Private API]

        #region [Controllers Initialization]
        
        /// <summary>
        /// After a normal scene load the dictionary is already empty. If it is not, the old entries
        /// are dropped without Dispose, then the new scene's controllers are found, registered and
        /// initialized.
        /// </summary>
        private void RefreshGameViewControllers()
        {
            if (_viewControllers.Any())
            {
                RelaseGameViewControllers(false);
            }
            
            var controllers = UnityEngine.Object.FindObjectsOfType(typeof(GameViewControllerBase)) as GameViewControllerBase[];

            if (controllers != null)
            {
                for (int i = 0; i < controllers.Length; i++)
                {
                    _viewControllers.Add(controllers[i].GetType(), controllers[i]);
                }
                _viewControllers.ToList().ForEach(x => x.Value.Init());
            }
        }
        #endregion
        
        #endregion
       
    }
}
