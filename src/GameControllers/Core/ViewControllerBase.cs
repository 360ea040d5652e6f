/*
 * Common base for view controllers. A cached Transform hides the inherited one, SetVisibility
 * toggles the GameObject's active state, and Init and Dispose are the setup and teardown hooks
 * that subclasses fill in.
 */
namespace GameControllers.Core
{
    using System;

    using UnityEngine;

    public abstract class ViewControllerBase : MonoBehaviour, IDisposable
    {
        private Transform _transform;

        protected new Transform transform
        {
            get
            {
                if (_transform == null)
                {
                    _transform = GetComponent<Transform>();
                }

                return _transform;
            }
        }

        public virtual void SetVisibility(bool isVisivle)
        {
            gameObject.SetActive(isVisivle);
        }

        public abstract void Init();

        public virtual void Dispose()
        {
        }
    }
}
