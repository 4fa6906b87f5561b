/*
 * Drives the chest-opening screen: a caller first supplies the chest type and rewards, which pick
 * one of five chest graphics, one of four reward layouts, a title and, for some chests, the gold
 * and XP to double. On appearing, every effect is rewound and a closed-chest animation loops until
 * the chest is tapped. The tap runs a timed reveal that shows the rewards and finally unlocks
 * continuing, which pops the screen. A double-rewards button for time and bronze chests appears
 * only after the reveal while a rewarded video is reported available, and a watched ad grants the
 * summed amounts again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;

using SpilGames.Unity.Base.SDK;

public sealed class ChestRewardViewController : TSViewController
{
    [Header("Objects")]
    [SerializeField]
    private Text textTitle;

    [SerializeField]
    private CanvasGroup textTapToOpen;

    [SerializeField]
    private CanvasGroup rewardsContainer;

    [SerializeField]
    private GameObject buttonDoubleRewards;

    [SerializeField]
    private TSEffectsGroup doubleRewardsFadeInEffect;

    [SerializeField]
    private TSEffectsGroup doubleRewardsTextFadeInEffect;

    [Header("Reward Views")]
    [SerializeField]
    private ChestRewardView rewardViewOne;

    [SerializeField]
    private ChestRewardView rewardViewTwo;

    [SerializeField]
    private ChestRewardView rewardViewThree;

    [SerializeField]
    private ChestRewardView rewardViewFour;

    [Header("Closed Effects")]
    [SerializeField]
    private List<UITweener> closedChestTweens;

    [SerializeField]
    private float closedChestWaitTime;

    [SerializeField]
    private TSEffectsGroup closedChestEffect;

    [Header("Open Effects")]
    [SerializeField]
    private TSEffectsGroup openChestBounceEffect;

    [SerializeField]
    private TSEffectsGroup openChestPartyEffect;

    [SerializeField]
    private TSEffectsGroup rewardsFadeOutEffect;

    [SerializeField]
    private float openBounceWaitTime;

    [SerializeField]
    private float openWaitTime;

    [SerializeField]
    private float openEffectsWaitTime;

    [Header("Chest Sprites")]
    [SerializeField]
    private ChestContainerObject time;

    [SerializeField]
    private ChestContainerObject race;

    [SerializeField]
    private ChestContainerObject bronze;

    [SerializeField]
    private ChestContainerObject silver;

    [SerializeField]
    private ChestContainerObject gold;

    /// <summary>
    /// Both are set by SetRewards and stay null until it runs, which is why the effect and raycast
    /// steps below check them.
    /// </summary>
    private ChestContainerObject activeChestObject;
    private ChestRewardView activeRewardView;

    private bool shouldPlayClosedChestEffect;

    private Coroutine openChestEffectRoutine;

    private bool isReadyToContinue;

    private bool isReadyToShowDoubleRewardsButton;

    /// <summary>
    /// Starts true, so the first check assumes an ad can be shown until an availability query says
    /// otherwise.
    /// </summary>
    private bool isAdAvailable = true;

    /// <summary>
    /// Gold and XP totals granted again when the ad is watched; only time, bronze and unrecognised
    /// chest types assign it.
    /// </summary>
    private DataReward rewardDoublerDataObject;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }
        
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        if (textTapToOpen != null)
            textTapToOpen.alpha = 1f;

        if (rewardsContainer != null)
            rewardsContainer.alpha = 0f;

        ResetClosedChestEffects();
        ResetOpenChestEffects();

        // Both flags are cleared before SetAdAvailability so the double-rewards button is hidden
        // until the next reveal.
        isReadyToContinue = false;
        isReadyToShowDoubleRewardsButton = false;
        SetAdAvailability(isAdAvailable);
        doubleRewardsFadeInEffect.ResetTweensManual();
        doubleRewardsTextFadeInEffect.ResetTweensManual();
    }

    void OnEnable()
    {
        //Opening your first free chest or results can enable/disable the double rewards from another context.
        //OnEnable to make sure the state is updated correctly.
        if(activeChestObject == time || activeChestObject == bronze)
        {
            // Rechecks after a short delay; for other chest types the button can never show, so no
            // query is made.
            StartCoroutine(ReFocusAdAvailable());
        }
    }
        
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        PlayClosedChestEffects();
    }

    public void SetRewards(ChestType chestType, List<SingleReward> rewards)
    {
        SetChestSprites(chestType);
        // Zero or more than four rewards fall through to the four-panel view; with zero, every
        // panel there is hidden, and with five or more only the first four appear.
        if(rewards.Count == 0 || rewards.Count > 4)
            Debug.LogError("Invalid reward count! Showing 4");

        switch (rewards.Count) 
        {
            case 1:
                activeRewardView = rewardViewOne;        
                break;
            case 2: 
                activeRewardView = rewardViewTwo;        
                break;
            case 3: 
                activeRewardView = rewardViewThree;        
                break;
            default: 
                activeRewardView = rewardViewFour;        
                break;
        }

        activeRewardView.SetRewards(rewards);

        // Only the chosen layout stays active, so a layout used by an earlier chest does not
        // remain visible.
        rewardViewFour.gameObject.SetActive(activeRewardView == rewardViewFour);
        rewardViewThree.gameObject.SetActive(activeRewardView == rewardViewThree);
        rewardViewTwo.gameObject.SetActive(activeRewardView == rewardViewTwo);
        rewardViewOne.gameObject.SetActive(activeRewardView == rewardViewOne);

        string title = string.Empty;
        switch (chestType)
        {
            // Unknown chest types are titled and treated like a time chest, matching the fallback
            // in SetChestSprites.
            case ChestType.Time:
            default:
                title = "chest_free_txt";
                rewardDoublerDataObject = ConvertSingleRewardsToDataRewardObject(rewards);
                break;
            case ChestType.Race:
                title = "chest_surprisechest_text";
                break;
            case ChestType.Bronze:
                title = "chest_bronze_txt";
                rewardDoublerDataObject = ConvertSingleRewardsToDataRewardObject(rewards);
                break;
            case ChestType.Silver:
                title = "chest_silver_txt";
                break;
            case ChestType.Gold:
                title = "chest_gold_txt";
                break;
        }
        textTitle.text = TSLocalization.Instance.GetTranslation(title);
    }

    private DataReward ConvertSingleRewardsToDataRewardObject(List<SingleReward> rewards) 
    {
        // Sums numeric gold and xp values, skipping null entries, other types and unparsable
        // values; gold 50, gold 25, xp 10 and one other type give 75 gold and 10 XP.
        int goldResult = 0;
        int xpResult = 0;
        for (int i = 0; i < rewards.Count; i++)
        {
            SingleReward singleReward = rewards[i];
            if(singleReward == null)
                continue;
                
            if (singleReward.rewardType == "gold")
            {
                int result;
                if ((int.TryParse(singleReward.rewardValue, out result)))
                    goldResult += result;
            }
            if (singleReward.rewardType == "xp")
            {
                int result;
                if ((int.TryParse(singleReward.rewardValue, out result)))
                    xpResult += result;
            }
        }

        DataReward dataReward = new DataReward();
        dataReward.goldAmount = goldResult;
        dataReward.xpAmount = xpResult;

        return dataReward;
    }

    private void SetChestSprites(ChestType chestType)
    {
        switch (chestType)
        {
            case ChestType.Time:
                activeChestObject = time;
                break;
            case ChestType.Race:
                activeChestObject = race;
                break;
            case ChestType.Bronze:
                activeChestObject = bronze;
                break;
            case ChestType.Silver:
                activeChestObject = silver;
                break;
            case ChestType.Gold:
                activeChestObject = gold;
                break;
            default:
                activeChestObject = time;
                break;
        }

        // Every chest is reset to closed and only the selected one stays visible.
        time.SetState(time == activeChestObject, false);
        race.SetState(race == activeChestObject, false);
        bronze.SetState(bronze == activeChestObject, false);
        silver.SetState(silver == activeChestObject, false);
        gold.SetState(gold == activeChestObject, false);
    }

    private void ResetClosedChestEffects()
    {
        for (int i = 0; i < closedChestTweens.Count; i++)
        {
            closedChestTweens[i].ResetToBeginningManual(true);
        }

        if(closedChestEffect != null)
        {
            closedChestEffect.ResetTweensManual();
            // Re-enables the effect that EndClosedChestEffects disabled when the chest was last
            // opened.
            closedChestEffect.enabled = true;
        }

        if(activeChestObject != null)
        {
            // Restores tapping on the chest, which the open routine turns off.
            activeChestObject.SetRaycast(true);
        }
    }

    private void PlayClosedChestEffects()
    {
        shouldPlayClosedChestEffect = true;
        StartCoroutine(ClosedChestPlayRoutine());

        if(closedChestEffect != null)
            closedChestEffect.Play(true);
    }

    private IEnumerator ClosedChestPlayRoutine()
    {
        // Restarts every closed-chest tween each closedChestWaitTime seconds; once
        // EndClosedChestEffects clears the flag, the loop exits at its next check after the
        // current wait.
        while (shouldPlayClosedChestEffect)
        {
            for (int i = 0; i < closedChestTweens.Count; i++)
            {
                closedChestTweens[i].ResetToBeginningManual(false);
                closedChestTweens[i].PlayForward();
            }

            yield return CoroutineUtil.WaitForSecondsRealtime(closedChestWaitTime);
        }
    }

    private void EndClosedChestEffects()
    {
        shouldPlayClosedChestEffect = false;

        if(closedChestEffect != null)
            closedChestEffect.enabled = false;
    }

    private void ResetOpenChestEffects()
    {
        if(activeRewardView != null)
            activeRewardView.ResetAnimation();
        if (openChestBounceEffect != null)
            openChestBounceEffect.ResetTweensManual();
        if (openChestPartyEffect != null)
            openChestPartyEffect.ResetTweensManual();
        if (rewardsFadeOutEffect != null)
            rewardsFadeOutEffect.ResetTweensManual();

        if(rewardsContainer != null)
            rewardsContainer.alpha = 0f;
    }

    private void PlayOpenChestEffects()
    {
        // A running reveal blocks a second one; the handle is cleared at the end of the routine.
        if (openChestEffectRoutine != null)
            return;

        ResetOpenChestEffects();
        openChestEffectRoutine = StartCoroutine(PlayOpenEffectsRoutine());
    }

    /// <summary>
    /// Timed reveal: bounce with taps disabled, after openBounceWaitTime switch to the open sprite
    /// and sunburst, after openWaitTime show the rewards and allow the double button, and after
    /// openEffectsWaitTime allow continuing. With waits of 0.3, 0.5 and 1 seconds, continuing
    /// unlocks 1.8 seconds after the tap.
    /// </summary>
    private IEnumerator PlayOpenEffectsRoutine()
    {
        if (textTapToOpen != null)
            textTapToOpen.alpha = 0f;
        if(activeChestObject != null)
            activeChestObject.SetRaycast(false);
        if (openChestBounceEffect != null)
            openChestBounceEffect.Play(true);

        yield return CoroutineUtil.WaitForSecondsRealtime(openBounceWaitTime);

        if (activeChestObject != null)
            activeChestObject.SetState(true, true);

        yield return CoroutineUtil.WaitForSecondsRealtime(openWaitTime);

        if (rewardsContainer != null)
            rewardsContainer.alpha = 1f;
        if(activeRewardView != null)
            activeRewardView.PlayAnimation();
        if (openChestPartyEffect != null)
            openChestPartyEffect.Play(true);

        // Set before SetAdAvailability so the button can appear right away if an ad is available.
        isReadyToShowDoubleRewardsButton = true;
        SetAdAvailability(isAdAvailable);

        yield return CoroutineUtil.WaitForSecondsRealtime(openEffectsWaitTime);

        isReadyToContinue = true;
        openChestEffectRoutine = null;
    }

    /// <summary>
    /// Back behaves as Continue, so it does nothing until the reveal has finished.
    /// </summary>
    public override void Back()
    {
        OnContinueClick();
    }

    public void OnOpenChestClick()
    {
        // After the reveal the chest no longer responds to taps; during the reveal,
        // PlayOpenChestEffects ignores a repeat tap.
        if (isReadyToContinue)
            return;

        EndClosedChestEffects();
        PlayOpenChestEffects();
    }

    public void OnContinueClick()
    {
        if (isReadyToContinue == false)
            return;

        if (NavigationController == null || NavigationController.IsInTransition)
            return;

        // Only acts when this screen is the top of its navigation stack.
        if (NavigationController.LocalTopViewController != this)
            return;
            
        if (rewardsFadeOutEffect != null)
            rewardsFadeOutEffect.Play(true);

        // Cleared before popping so further taps or Back cannot pop the screen again.
        isReadyToContinue = false;
        NavigationController.PopViewController(true);
    }

    public void OnDoubleRewardsButtonClick()
    {
        // Hides the button first, by marking ads unavailable, so it cannot be pressed again while
        // the video plays.
        SetAdAvailability(false);
        FabricEvents.LogShowVideoAdEvent("Chest Double Reward Button");
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnHasWatchedAd);
    }

    private void OnHasWatchedAd(bool succes)
    {
        if (succes)
        {
            // Clearing this keeps later availability rechecks from showing the button again after
            // the reward was granted.
            isReadyToShowDoubleRewardsButton = false;
            RewardManager.Instance.Reward(RewardSource.ChestRewardDoubler, rewardDoublerDataObject, "Game Chest Screen After Results", string.Empty, null);
        }
        else
        {
            //Re request available to update potential ad availability.
            SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (bool success) =>
            {
                // A positive answer can bring the button back, since the reveal flag is still set.
                SetAdAvailability(success);
            });
        }
    }

    private void SetAdAvailability(bool available)
    {
        isAdAvailable = available;

        if (buttonDoubleRewards != null)
        {
            bool isAllowedToShow = IsAllowedToShowDoubleRewardsButton();
            // The button is toggled, and its fade-in started, only when its state changes, so
            // repeated availability updates don't replay the effect.
            if (buttonDoubleRewards.activeSelf != isAllowedToShow)
            {
                buttonDoubleRewards.SetActive(isAllowedToShow);
                if(isAllowedToShow)
                {
                    StartCoroutine(ShowDoubleRewardsButtonEffects());
                }
            }
        }
    }

    private IEnumerator ShowDoubleRewardsButtonEffects()
    {
        yield return CoroutineUtil.WaitForSeconds(0.1f);
        doubleRewardsFadeInEffect.Play(true);
        doubleRewardsTextFadeInEffect.Play(true);
    }

    private bool IsAllowedToShowDoubleRewardsButton()
    {
        // Requires all three: a time or bronze chest, an available ad, and a finished reveal; a
        // gold chest never shows it, and a bronze chest stays hidden before it is opened.
        return (activeChestObject == time || activeChestObject == bronze) && isAdAvailable && isReadyToShowDoubleRewardsButton;
    }

    private void OnApplicationFocus(bool isFocused)
    {
        if(isFocused)
        {
            // Returning to the app rechecks availability for the chest types that can offer
            // doubling.
            if(activeChestObject == time || activeChestObject == bronze)
            {
                StartCoroutine(ReFocusAdAvailable());
            }
        }
    }

    /// <summary>
    /// Delay the recheck of the ad availability after the state has changed to allow a double reward.
    /// If you unlock your previous chest from the mailbox the Ad has become available, but the system still think it isn't available.
    /// </summary>
    private IEnumerator ReFocusAdAvailable()
    {
        yield return CoroutineUtil.WaitForSecondsRealtime(0.25f);
        // The answer overwrites isAdAvailable; before the reveal it is only stored, and the button
        // waits for PlayOpenEffectsRoutine.
        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (bool success) =>
        {
            SetAdAvailability(success);
        });
    }
}
