/*
 * Manages a queue of modal popups. Callers request a popup by identifier, and only one is on
 * screen at a time, under a dimmed background. ShowNewPopup appends a QueuedPopup with its
 * callbacks. If nothing is showing, ShowNextPopup starts SwitchPopupRoutine, which first waits for
 * the old popup to close and then shows the head of the queue. ClosePopup runs the callbacks that
 * match the chosen action, then either advances the queue or closes and fades the background out.
 * Update forwards input and Escape to the active view and keeps TSBackPressHandler blocked while
 * popups are up.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using FENRIREX;

public class PopupController : SingleSceneSingleton<PopupController>
{
    [SerializeField]
    GameObject popupContainer;
    [SerializeField]
    Image      backgroundImage;

    /// <summary>
    /// The popup on screen. It leaves popupQueue when it is shown, so the queue holds only waiting
    /// popups. This is null while nothing is shown and also during a close transition.
    /// </summary>
    QueuedPopup currentActivePopup;
    /// <summary>
    /// Background alpha while popups are open. BackgroundFadeRoutine compares its goal to this
    /// value to decide whether the background catches raycasts.
    /// </summary>
    const float maxBackgroundAlpha = 0.4f;

    /// <summary>
    /// Kept so that a new fade can stop the one in progress, rather than two coroutines writing
    /// alpha at once.
    /// </summary>
    Coroutine backgroundFadeRoutine;

    /// <summary>
    /// Inspector mapping from an identifier to a scene view. Lookups take the first entry with a
    /// matching identifier.
    /// </summary>
    [System.Serializable]
    public class IdentifiablePopup
    {
        public string identifier;
        public PopupViewController popup;
    }

    [SerializeField]
    List<IdentifiablePopup> popupCollection = new List<IdentifiablePopup>();

    /// <summary>
    /// Popups waiting to show, in request order. ShowNewPopup keeps at most one entry per
    /// identifier.
    /// </summary>
    List<QueuedPopup>       popupQueue      = new List<QueuedPopup>();

    /// <summary>
    /// Per-request state: the identifier plus the callbacks that ClosePopup runs for the matching
    /// action type.
    /// </summary>
    [System.Serializable]
    public class QueuedPopup
    {
        public string identifier;
        public List<System.Action> onYesActions = new List<System.Action>();
        public List<System.Action> onNoActions = new List<System.Action>();
        public List<System.Action> onCloseActions = new List<System.Action>();

        public QueuedPopup(string id)
        {
            identifier = id;
        }
    }

    protected override void Awake()
    {
        SetInstance(this);
    }

    protected override void OnDestroy()
    {
        // Releases the back-press block so it does not stay on after this controller is gone.
        TSBackPressHandler.BlockBackFunctionality = false;
        base.OnDestroy();
    }

    void Update()
    {
        // WasShowingAnyPopup is only updated in LateUpdate, so the block stays on for one more
        // frame after the last popup closes.
        TSBackPressHandler.BlockBackFunctionality = IsShowingAnyPopup || WasShowingAnyPopup;
        
        if (currentActivePopup != null)
        {
            string activePopupIdentifier = currentActivePopup.identifier;
            PopupViewController activePopup = GetPopupViewController(activePopupIdentifier);
            activePopup.HandleInput();
            
            // Escape reaches the active view's Back only while the block flag is set.
            if (FENRIREX.TSBackPressHandler.BlockBackFunctionality && UnityEngine.Input.GetKeyDown(KeyCode.Escape))
                activePopup.Back();
        }
    }

    void LateUpdate()
    {
        WasShowingAnyPopup = IsShowingAnyPopup;
    }

    /// <summary>
    /// Linear search that returns null and logs an error for an unknown identifier.
    /// </summary>
    PopupViewController GetPopupViewController(string popupIdentifier)
    {
        PopupViewController popup = null;
        for (int i = 0; i < popupCollection.Count; ++i)
        {
            if (popupCollection[i].identifier == popupIdentifier)
            {
                popup = popupCollection[i].popup;
                break;
            }
        }
        if (popup == null)
            Debug.LogError("Unable find matching PopupViewController to identifier [" + popupIdentifier + "]");
        return popup;
    }

    public bool IsShowingAnyPopup
    {
        get
        {
            // True while anything is queued, or while an active popup has a non-empty identifier.
            return popupQueue.Count > 0 || (currentActivePopup != null && !string.IsNullOrEmpty(currentActivePopup.identifier));
        }
    }

    //
    //  Just so we can flow through the IsShowing check
    //  before we actually close a billing popup
    //
    public bool WasShowingAnyPopup { get; private set; }

    Coroutine StartBackgroundFade(float goalAlpha)
    {
        if (backgroundFadeRoutine != null)
        {
            StopCoroutine(backgroundFadeRoutine);
        }
        backgroundFadeRoutine = StartCoroutine(BackgroundFadeRoutine(goalAlpha));
        return backgroundFadeRoutine;
    }

    IEnumerator BackgroundFadeRoutine(float goalAlpha)
    {
        // The background catches raycasts only when fading in to maxBackgroundAlpha, so it stops
        // blocking clicks as soon as a fade-out starts.
        backgroundImage.raycastTarget = goalAlpha == maxBackgroundAlpha;
        float startAlpha = backgroundImage.color.a;
        float duration = 0.1f;
        float time = 0;
        Color newColor = backgroundImage.color;
        while (time < duration)
        {
            time += Time.deltaTime;
            float progress = time / duration;
            // Squared progress eases in. At 0.05 s of 0.1 s, progress 0.5 becomes 0.25, so a fade
            // from 0 to 0.4 sits at 0.1.
            progress = progress * progress;
            // The color is re-read each frame so that only its alpha is changed.
            newColor = backgroundImage.color;
            newColor.a = Mathf.Lerp(startAlpha, goalAlpha, progress);
            backgroundImage.color = newColor;
            yield return CoroutineUtil.WaitForEndOfFrame;
        }
        // Leaves alpha exactly at the goal once the loop ends.
        newColor = backgroundImage.color;
        newColor.a = goalAlpha;
        backgroundImage.color = newColor;
    }

    public void CloseAllPopups(bool animated)
    {
        // The queue is cleared first so that a SwitchPopupRoutine still waiting on its close step
        // finds its popup gone and the queue empty, and closes instead of showing it.
        popupQueue.Clear();
        StartCoroutine(CloseActivePopupRoutine(animated));
        StartBackgroundFade(0);
    }

    public void ShowNewPopup(string identifier, bool animated, System.Action onYes, System.Action onNo, System.Action onClose)
    {
        //  Don't queue multiple of the same popup
        for (int i = 0; i < popupQueue.Count; i++)
        {
            // Only the queue is checked, so an identifier equal to the popup now on screen is
            // still queued and shown again after it.
            if (popupQueue[i].identifier == identifier)
            {
                return;
            }
        }

        QueuedPopup newPopup = new QueuedPopup(identifier);
        // Null callbacks are skipped, so ClosePopup can invoke every list entry.
        if(onYes != null)
            newPopup.onYesActions.Add(onYes);
        if(onNo != null)
            newPopup.onNoActions.Add(onNo);
        if(onClose != null)
            newPopup.onCloseActions.Add(onClose);
        
        popupQueue.Add(newPopup);

        // While a popup is active, the new one waits until ClosePopup advances the queue.
        if (currentActivePopup == null)
        {
            ShowNextPopup(animated);
        }
    }

    Coroutine ShowNextPopup(bool animated)
    {
        backgroundImage.gameObject.SetActive(true);
        StartBackgroundFade(maxBackgroundAlpha);
        
        // Takes the head of the queue. Every caller adds to the queue or checks that it is
        // non-empty before calling this.
        QueuedPopup nextPopup = popupQueue[0];
        return StartCoroutine(SwitchPopupRoutine(nextPopup, animated));
    }

	IEnumerator SwitchPopupRoutine(QueuedPopup newPopup, bool animated)
    {
        // Waits for the current popup to finish closing before the queue is checked.
        yield return StartCoroutine(CloseActivePopupRoutine(animated));
        
        // The popup may have been dequeued by ClosePopup or CloseAllPopups while the close ran.
        if (popupQueue.Contains(newPopup))
        {
            PopupViewController newPopupView = GetPopupViewController(newPopup.identifier);
            // Set even when no view matches, so the entry still counts as showing.
            currentActivePopup = newPopup;
            popupQueue.Remove(newPopup);
            
            if (newPopupView != null)
            {
                yield return StartCoroutine(ShowPopupRoutine(newPopupView, animated));
            }
        }
        else if (popupQueue.Count > 0)
        {
            currentActivePopup = null;
            ShowNextPopup(animated);
        }
        else
        {
            StartCoroutine(CloseActivePopupRoutine(animated));
            StartBackgroundFade(0);
        }
    }

    IEnumerator ShowPopupRoutine(PopupViewController popupView, bool animated)
    {

        AudioController.Play("sfx_gui_popup");

        // Alpha is zeroed so the transition in starts from invisible.
        popupView.ViewControllerPanel.alpha = 0;
        // Passing false keeps local position, rotation and scale rather than preserving world
        // placement.
        popupView.transform.SetParent(popupContainer.transform, false);
        
        //  All Popups should be inactive - writing a warning if they are.
        if (popupView.gameObject.activeSelf)
        {
            Debug.LogWarning("Popup should be inactive! " + popupView.name + " is not :(");
            popupView.gameObject.SetActive(false);
        }

        popupView.ViewWillAppear(animated);
        if (animated)
        {
            // When animated, the routine waits for the transition. Otherwise the transition only
            // starts, and ViewDidAppear runs at once.
            yield return popupView.StartTransitionIn(animated);
        }
        else
        {
            popupView.StartTransitionIn(animated);
        }
        popupView.ViewDidAppear(animated);
    }

    IEnumerator CloseActivePopupRoutine(bool animated)
    {

        if (currentActivePopup != null)
        {
            // clear popup actions
            currentActivePopup.onYesActions.Clear();
            currentActivePopup.onNoActions.Clear();
            currentActivePopup.onCloseActions.Clear();
            
            PopupViewController popupToClose = GetPopupViewController(currentActivePopup.identifier);
            // Cleared before the transition out yields, so a ShowNewPopup call made during the
            // transition starts its popup at once.
            currentActivePopup = null;

            popupToClose.ViewWillDisappear(animated);
            if (animated)
            {
                yield return popupToClose.StartTransitionOut(animated);
            }
            else
            {
                popupToClose.StartTransitionOut(animated);
            }
            popupToClose.ViewDidDisappear(animated);
            // Deactivated so that a later ShowPopupRoutine finds the view inactive, as it expects.
            popupToClose.gameObject.SetActive(false);
            popupToClose = null;
        }
	}

    public void CloseActivePopup(bool animated, PopupViewController.PopupActionType actionType)
    {
        if (currentActivePopup != null)
        {
            ClosePopup(currentActivePopup.identifier, animated, actionType);
        }
    }

    public void ClosePopup(string popupIdentifier, bool animated, PopupViewController.PopupActionType actionType)
    {
        if (currentActivePopup != null &&
            currentActivePopup.identifier == popupIdentifier)
        {
            // Activate the associated action
            switch (actionType)
            {
                // Callbacks run while this popup is still active. A callback that calls
                // ShowNewPopup therefore only queues its popup, and the queue check below shows it
                // next.
                case PopupViewController.PopupActionType.Close :
                    for (int i=0; i < currentActivePopup.onCloseActions.Count; ++i) 
                        currentActivePopup.onCloseActions[i]();
                    break;
                case PopupViewController.PopupActionType.Yes :
                    for (int i=0; i < currentActivePopup.onYesActions.Count; ++i) 
                        currentActivePopup.onYesActions[i]();
                    break;
                case PopupViewController.PopupActionType.No :
                    for (int i=0; i < currentActivePopup.onNoActions.Count; ++i) 
                        currentActivePopup.onNoActions[i]();
                    break;
                // None runs no callbacks but still closes the popup.
                default:
                    Debug.Log("Popup Close called with type \"None\" or unknown.");
                    break;
            }


            // ShowNextPopup closes this popup inside SwitchPopupRoutine before showing the next
            // one.
            if (popupQueue.Count > 0)
            {
                ShowNextPopup(animated);
            }
            else
            {
                StartCoroutine(CloseActivePopupRoutine(animated));
                StartBackgroundFade(0);
            }
        }
        else
        {
            //
            //  Active popup doesn't match this one we are hiding...
            //  This means this popup is probably in the queue, but not being displayed
            //  Dequeue this popup to prevent it from displaying later
            //
            for (int i = 0; i < popupQueue.Count; i++)
            {
                // Removing the first match is enough, because ShowNewPopup never queues an
                // identifier twice.
                if (popupQueue[i].identifier == popupIdentifier)
                {
                    popupQueue.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
