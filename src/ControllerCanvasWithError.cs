/*
 * Adds an error line to a fading panel. SetError shows the message object and sets its text.
 * SetNoError hides it, and SetDefault runs it each time the panel fades in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class ControllerCanvasWithError : ControllerCanvasGroupBase
{
    [SerializeField] private Text       _error;
    [SerializeField] private GameObject _errorGameObject;

    public override void SetDefault()
    {
        SetNoError();
    }

    public void SetError(String message)
    {
        _errorGameObject.SetActive(true);
        _error.text = message;
    }

    public void SetNoError()
    {
        _errorGameObject.SetActive(false);
    }
}
