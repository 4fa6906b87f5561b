using System;
using UnityEngine;

/// <summary>
/// The pack offer popup that the promo screens open: the pack in an IAPPackView with its purchase
/// button. Closing it, or buying the pack, hides it and calls back the caller once.
/// </summary>
public sealed class PackPopupViewController : MonoBehaviour
{
    [SerializeField] private IAPPackView iapPackView;

    private Action onClosed;

    public bool IsShowing { get { return iapPackView != null && iapPackView.IsShowing; } }

    public void Show(DataIAPPack pack, Action onClosed)
    {
        this.onClosed = onClosed;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        iapPackView.ShowPurchaseButton(pack.id, true, true, OnPopupClosed, OnPopupClosed);
    }

    public void Hide()
    {
        iapPackView.Hide();
        OnPopupClosed();
    }

    private void OnPopupClosed()
    {
        Action callback = onClosed;
        onClosed = null;
        if (callback != null)
        {
            callback();
        }
    }
}
