/*
 * The view of one popup. On Awake it fills its labels from PopupData. Its button handlers report
 * the chosen action to PopupController, which runs the queued callbacks and starts the close, and
 * then run this view's own callback lists. Back picks an action based on which labels are
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class PopupViewController : FENRIREX.TSViewController
{
    public PopupData popupData;

    [SerializeField]
    Text         titleText;
    
    [SerializeField]
    Text     messageText;
    [SerializeField]
    Text     yesText;
    [SerializeField]
    Text     noText;
    [SerializeField]
    Text     closeText;

    /// <summary>
    /// None maps to no callback list; ClosePopup only logs it and still closes.
    /// </summary>
    public enum PopupActionType {
        None,
        Close,
        Yes,
        No
    }
    public List<System.Action> onYesActions = new List<System.Action>();
    public List<System.Action> onNoActions = new List<System.Action>();
    public List<System.Action> onCloseActions = new List<System.Action>();

    protected virtual void Awake()
    {
        // Empty strings leave the label text that was set in the scene.
        if (titleText != null && !string.IsNullOrEmpty(popupData.title)) titleText.text = popupData.title;

        if (messageText != null && !string.IsNullOrEmpty(popupData.message)) messageText.text = popupData.message;
        if (yesText != null && !string.IsNullOrEmpty(popupData.yesMessage)) yesText.text = popupData.yesMessage;
        if (noText != null && !string.IsNullOrEmpty(popupData.noMessage)) noText.text = popupData.noMessage;
        if (closeText != null && !string.IsNullOrEmpty(popupData.closeMessage)) closeText.text = popupData.closeMessage;
    }

    public virtual void OnYes()
    {
        // The controller's queued callbacks run first, inside CloseActivePopup, and then this
        // view's list runs.
        PopupController.Instance.CloseActivePopup(true, PopupActionType.Yes);
        for (int i=0; i < onYesActions.Count; ++i) onYesActions[i]();
    }

    public virtual void OnNo()
    {
        PopupController.Instance.CloseActivePopup(true, PopupActionType.No);
        for (int i=0; i < onNoActions.Count; ++i) onNoActions[i]();
    }

    public virtual void OnClose()
    {
        PopupController.Instance.CloseActivePopup(true, PopupActionType.Close);
        for (int i=0; i < onCloseActions.Count; ++i) onCloseActions[i]();
    }

    //
    //  With controller we can't easily tell which button is selected
    //  Cancel button is mapped to Back, 'B' for a PS4,
    //  Regardless of controller, default functionality should be to press an affirmitive button,
    //  Currently the order is:
    //      Close -> No -> Yes
    //
    public override void Back()
    {
        // Back presses during a transition are ignored.
        if (IsInTransition)
        {
            return;
        }

        // Which actions exist is inferred from which Text fields are assigned.
        if (closeText != null)
        {
            OnClose();
        }
        else if (noText != null)
        {
            OnNo();
        }
        else if (yesText != null)
        {
            OnYes();
        }
	}
}
