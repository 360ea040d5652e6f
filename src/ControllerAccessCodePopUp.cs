/*
 * Wraps a pop-up panel with one close button: Subscribe attaches the caller's action to it,
 * UnSubscribe clears every listener on it, and SetDefault resets nothing.
 */
using GameControllers.Core.Controller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerAccessCodePopUp : ControllerCanvasGroupBase
{
    [SerializeField] private Button _close;

    public override void UnSubscribe()
    {
        _close.onClick.RemoveAllListeners();
    }

    public void Subscribe(UnityAction showPromoCode)
    {
        _close.onClick.AddListener(showPromoCode);
    }

    public override void SetDefault() {}
}
