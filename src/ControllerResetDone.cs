/*
 * Panel with a single OK button that runs the action given to Subscribe. UnSubscribe drops all its
 * listeners, and SetDefault resets nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerResetDone : ControllerCanvasGroupBase
{
    [SerializeField] private Button _ok;

    public override void UnSubscribe()
    {
        _ok.onClick.RemoveAllListeners();
    }

    public void Subscribe(UnityAction showLogin)
    {
        _ok.onClick.AddListener(showLogin);
    }

    public override void SetDefault() {}
}
