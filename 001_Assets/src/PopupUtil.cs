/*
 * Static entry points that forward to the scene's PopupController. When none exists, Show runs a
 * fallback callback at once so the caller's continuation still happens, while CloseAll and Hide do
 * nothing.
 */
using UnityEngine;

using System;

public class PopupUtil
{
    public static void Show(string identifier, bool animated = true, System.Action onClose = null)
    {
        if (PopupController.Instance != null)
        {
            PopupController.Instance.ShowNewPopup(identifier, animated, null, null, onClose);
        }
        else if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// With no controller, this treats the request as answered No.
    /// </summary>
    public static void Show(string identifier, bool animated, System.Action onYes, System.Action onNo)
    {
        if (PopupController.Instance != null)
        {
            PopupController.Instance.ShowNewPopup(identifier, animated, onYes, onNo, null);
        }
        else if (onNo != null)
        {
            onNo();
        }
    }

    /// <summary>
    /// With no controller, onCancel is preferred over onNo, and onYes is never called.
    /// </summary>
    public static void Show(string identifier, bool animated, System.Action onYes, System.Action onNo, System.Action onCancel)
    {
        if (PopupController.Instance != null)
        {
            PopupController.Instance.ShowNewPopup(identifier, animated, onYes, onNo, onCancel);
        }
        else if (onCancel != null)
        {
            onCancel();
        }
        else if (onNo != null)
        {
            onNo();
        }
    }

    public static void CloseAll(bool animated)
    {
        if (PopupController.Instance != null)
        {
            PopupController.Instance.CloseAllPopups(animated);
        }
    }

    public static void Hide(string identifier, bool animated, PopupViewController.PopupActionType actionType)
    {
        if (PopupController.Instance != null)
        {
            PopupController.Instance.ClosePopup(identifier, animated, actionType);
        }
    }

    public static bool IsShowingAnyPopup
    {
        get
        {
            // False when no controller exists.
            return PopupController.Instance != null && PopupController.Instance.IsShowingAnyPopup;
        }
    }
}
