/*
 * Turns a gaze that rests on an object into a click: pointer enter starts a timer coroutine,
 * pointer exit stops it and runs the exit listeners, and a timer that reaches _timeOnClick runs
 * the click listeners once. _clickCorout holds the pending timer and is cleared when it fires or
 * is stopped, so an exit after the click has nothing to stop.
 */
namespace GameControllers.Core.View
{
    using System;
    using System.Collections;

    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// A gaze target: its click listeners run once the gaze has rested on it _timeOnClick seconds, its
    /// exit listeners when the gaze leaves.
    /// </summary>
    public abstract class VRInteractableViewUniversalTrigerBase : ViewControllerBase, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        protected float _timeOnClick = 1f;

        private Action _onClick;
        private Action _onExit;
        private IEnumerator _clickCorout;

        public override void Init()
        {
        }

        public void AddOnClickListener(Action listener)
        {
            _onClick += listener;
        }

        public void AddOnExitListener(Action listener)
        {
            _onExit += listener;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _clickCorout = ClickAfterRest();
            StartCoroutine(_clickCorout);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (_clickCorout != null)
            {
                StopCoroutine(_clickCorout);
                _clickCorout = null;
            }

            // The exit listeners run on every exit, whether or not the click fired.
            if (_onExit != null)
            {
                _onExit.Invoke();
            }
        }

        private IEnumerator ClickAfterRest()
        {
            yield return new WaitForSeconds(_timeOnClick);

            _clickCorout = null;
            if (_onClick != null)
            {
                _onClick.Invoke();
            }
        }
    }
}
