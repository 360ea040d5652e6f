// Stand-in for the Unity engine's UI, events and pointer-event namespaces (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems): the controls keep what the viewer and the app set.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public bool interactable { get; set; } = true;
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// Setting isOn only stores the value here: this stub has no onValueChanged event, unlike
        /// Unity's Toggle, whose setter raises that event when the value changes.
        /// </summary>
        public bool isOn { get; set; }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount { get; set; } = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
