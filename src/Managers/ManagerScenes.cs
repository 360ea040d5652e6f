/*
 * Loads scenes one at a time through a coroutine started on the MainSystemBase singleton. The
 * steps run in order: fade in, release the game view controllers, load the scene in single mode,
 * rediscover the controllers and initialize the scene controller, fade out, then run the scene
 * logic. Calling LoadScene while a load is in progress throws.
 */
using System.Collections;
using Core;
using GameControllers;
using SystemEnum;
using Tools;
using Tools.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Managers
{
    public class ManagerScenes : IManager
    {
        private Coroutine _loadAsyncSceneCoroutine;
        private ControllerFadeEffect _controllerFadeEffect;

        /// <summary>
        /// Fetched lazily and cached only once found. While no fade controller exists, each access
        /// repeats the lookup and the fades are skipped.
        /// </summary>
        private ControllerFadeEffect ControllerFadeEffect
        {
            get
            {
                if (_controllerFadeEffect == null)
                    _controllerFadeEffect = GameSystem.ViewControllers.GetViewController<ControllerFadeEffect>();

                return _controllerFadeEffect;
            }
        }

        public void Init()
        {
            
        }

        public void LoadScene(Scenes scene)
        {
            if (_loadAsyncSceneCoroutine == null)
            {
                _loadAsyncSceneCoroutine = MonoBehaviourSingleton<MainSystemBase>.Instance.StartCoroutine(LoadAsyncScene(scene));
            }
            else
            {
                throw new System.FieldAccessException(string.Format("Can't start loading scene {0}, at this moment loading another scene", scene));
            }
        }

        public void Dispose()
        {
            
        }

        private IEnumerator LoadAsyncScene(Scenes scene)
        {
            if (ControllerFadeEffect != null)
                yield return ControllerFadeEffect.FadeIn();

            yield return LoadTargetScene(scene);
            yield return GameSystem.ViewControllers.RefreshManager();

            if (ControllerFadeEffect != null)
                yield return ControllerFadeEffect.FadeOut();

            // Cleared before RunSceneLogic, so the scene logic may start another load without
            // hitting the throw in LoadScene.
            _loadAsyncSceneCoroutine = null;
            GameSystem.ViewControllers.RunSceneLogic();
        }

        private IEnumerator LoadTargetScene(Scenes scene)
        {
            // Game view controllers are disposed before the old scene unloads; singleton
            // controllers are kept.
            GameSystem.ViewControllers.RelaseGameViewControllers();
            AsyncOperation loadresult = SceneManager.LoadSceneAsync(scene.ToString(), LoadSceneMode.Single);
            
            while (!loadresult.isDone)
                yield return null;
        }
    }
}
