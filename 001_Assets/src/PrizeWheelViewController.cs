/*
 * Plays a prize wheel spin for the next reward queued in RewardManager, then lets the player close
 * the view. ViewWillAppear dequeues a reward and sets up the wheel to land on its index.
 * ViewDidAppear starts the spin, or closes at once when the queue was empty. A coroutine waits for
 * the wheel to stop, after which closing is allowed and the wheel group stops blocking raycasts.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using FENRIREX;
using System.Collections.Generic;

public sealed class PrizeWheelViewController : TSViewController 
{
    [SerializeField] private PrizeWheelInteractionController prizeWheelInteractionController;
    [SerializeField] private CanvasGroup prizeWheelCanvasGroup;
    [SerializeField] private List<CanvasGroup> pieceBlinkCanvasGroups = new List<CanvasGroup>();

	/// <summary>
	/// Kept so that a new spin stops the previous coroutine instead of running two.
	/// </summary>
	Coroutine prizeWheelRoutine;
    bool isAnimating;
    bool isReadyToPlay = false;

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
        isReadyToPlay = false;
        prizeWheelCanvasGroup.blocksRaycasts = true;
        ResetPieceEffects();
        UpdateValues();
	}
    void ResetPieceEffects()
    {
        for(int i = 0; i < pieceBlinkCanvasGroups.Count; i++)
        {
            pieceBlinkCanvasGroups[i].alpha = 0;
        }
    }
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        if(isReadyToPlay)
        {
            PlayPrizeWheel();
        }else
        {
            Debug.LogWarning("Something went wrong showing prizewheel! Skipping");
            OnContinueClick();
        }

    }



    private void UpdateValues()
    {
        // If nothing is queued, isReadyToPlay stays false and ViewDidAppear skips the wheel.
        if(SingleSceneSingleton<RewardManager>.Instance.PrizewheelRewardedIndexes.Count > 0)
        {
            PrizeOption rewardedPrizeOption = SingleSceneSingleton<RewardManager>.Instance.PrizewheelRewardedIndexes.Dequeue();
            SingleSceneSingleton<RewardManager>.Instance.LastPrizeWheelIdentifer = rewardedPrizeOption.PrizeWheelIdentifier;
            prizeWheelInteractionController.ResetWheel(rewardedPrizeOption.PrizeWheelIdentifier, rewardedPrizeOption.RewardedIndex);
            isReadyToPlay = true;
        }
    }
    private void PlayPrizeWheel()
    {
        isAnimating = true;
        if(prizeWheelRoutine != null)
        {
            StopCoroutine(prizeWheelRoutine);
        }
        prizeWheelRoutine = StartCoroutine(PrizeWheelRoutine());
    }
    IEnumerator PrizeWheelRoutine()
    {
        // A short real-time delay, then IsDoneSpinning is polled once per frame.
        yield return CoroutineUtil.WaitForSecondsRealtime(.2f);
        while(!prizeWheelInteractionController.IsDoneSpinning)
        {
            yield return null;
        }
        isAnimating = false;
        prizeWheelCanvasGroup.blocksRaycasts = false;
    }

	public override void Back(){
        OnContinueClick();
	}

    public void OnContinueClick()
    {
        isReadyToPlay = false;
        // Ignored while the wheel spins or when another view is on top, so a close request during
        // the spin does nothing.
        if(!isAnimating && NavigationController != null && NavigationController.LocalTopViewController == this)
		{
		    NavigationController.PopViewController(true);
		}
    }
}
