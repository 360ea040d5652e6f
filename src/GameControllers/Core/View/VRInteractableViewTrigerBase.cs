namespace GameControllers.Core.View
{
    using System;

    using UnityEngine.EventSystems;

    /// <summary>
    /// A gaze button: its listeners run once the gaze has rested on it. While not Enabled, the gaze is
    /// ignored.
    /// </summary>
    public abstract class VRInteractableViewTrigerBase : VRInteractableViewUniversalTrigerBase
    {
        public bool InFocus { get; private set; }

        public bool Enabled { get; set; } = true;

        public void AddListener(Action listener)
        {
            AddOnClickListener(listener);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            InFocus = true;
            if (Enabled)
            {
                base.OnPointerEnter(eventData);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            InFocus = false;
            base.OnPointerExit(eventData);
        }
    }
}
