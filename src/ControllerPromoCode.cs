/*
 * Promo-code panel with three buttons (access code, submit and skip), each tied to a caller action
 * in Subscribe. UnSubscribe clears all three. SetDefault is inherited, so showing the panel hides
 * any earlier error.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerPromoCode : ControllerCanvasWithError
{
    [SerializeField] private InputField _promoCode;
    [SerializeField] private Button     _accessCode;
    [SerializeField] private Button     _submit;
    [SerializeField] private Button     _skip;

    public override void UnSubscribe()
    {
        _accessCode.onClick.RemoveAllListeners();
        _submit.onClick.RemoveAllListeners();
        _skip.onClick.RemoveAllListeners();
    }

    public void Subscribe(UnityAction showAccessPromo, UnityAction submitPromo, UnityAction skipPromo)
    {
        _accessCode.onClick.AddListener(showAccessPromo);
        _submit.onClick.AddListener(submitPromo);
        _skip.onClick.AddListener(skipPromo);
    }
}
