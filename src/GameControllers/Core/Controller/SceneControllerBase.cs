/*
 * Base for a per-scene controller whose scene name is set in the inspector. By default its setup
 * coroutine waits one frame and its run step does nothing.
 */
namespace GameControllers.Core.Controller
{
    using System.Collections;

    using UnityEngine;

    public abstract class SceneControllerBase : ViewControllerBase
    {
        [SerializeField]
        private string _sceneName;

        public string SceneName { get { return _sceneName; } }

        public override void Init()
        {
        }

        public virtual IEnumerator InitSceneLogic()
        {
            yield return null;
        }

        public virtual void RunSceneLogic()
        {
        }
    }
}
