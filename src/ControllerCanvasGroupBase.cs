/*
 * Base class for UI panels that fade through the CanvasGroup fetched in Init, which must run
 * before any other member uses _group. HideImmediately snaps a panel to hidden. ActivateCanvas
 * fades a panel in or out, calling the subclass's SetDefault each time it shows the panel.
 */
using System.Collections;
using GameControllers.Core.Controller;
using UnityEngine;

public abstract class ControllerCanvasGroupBase : GameViewControllerBase
{
    private CanvasGroup _group;

    public abstract void UnSubscribe();
    public abstract void SetDefault (); 
        
    public override void Init()
    {
        _group = GetComponent<CanvasGroup>();
    }

    public virtual void SetInteractable(bool isInteractable)
    {
        _group.interactable   = isInteractable;
        _group.blocksRaycasts = isInteractable;
    }

    public virtual void SetAlpha(float alpha)
    {
        _group.alpha = alpha;
    }

    public void HideImmediately()
    {
        SetAlpha(0.0f);
        SetInteractable(false);
        gameObject.SetActive(false);
    }

    public virtual IEnumerator ActivateCanvas(bool isActive, float duration)
    {
        if (isActive)
        {
            gameObject.SetActive(true);
            SetDefault();
        }
        else
        {
            SetInteractable(false);
        }

        int resultAlpha = isActive ? 1 : 0;

        float alpha = _group.alpha;
        float t     = 0.0f;
        // t grows by deltaTime/duration each frame, so 0.5 s at 60 fps takes about 30 frames. Each
        // step lerps from the previous alpha, so a fade-in reads 0, then about 0.03, then 0.10,
        // and the final SetAlpha snaps it to the exact target.
        while (t < 1.0f)
        {
            alpha = Mathf.Lerp(alpha, resultAlpha, t);
            SetAlpha(alpha);

            yield return null;
            t += Time.deltaTime / duration;
        }
        SetAlpha(resultAlpha);

        if (isActive)
        {
            SetInteractable(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
