/*
 * Runs a free chest that opens by watching a rewarded video and then starts a cooldown stored in
 * PlayerData under a fixed key. It counts as ready only when the cooldown has run out and a video
 * is available. Each frame, Update either hides all chest buttons, the free-chest text and the
 * tooltip, or shows the text and a countdown while the cooldown runs. Callers report video
 * availability through SetAdAvailable. A finished ad grants random chest rewards through
 * RewardManager, clears the availability flag and invokes OnUserHasWatchedAd.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeAdChestView : FreeChestController
{
    public const string C_TIME_AD_CHEST_COOLDOWN_KEY = "time_chest_with_ad_cooldown";

    public Action OnUserHasWatchedAd;

    [SerializeField] private Text textCountdownForChest;
    [SerializeField] private Text textFreeChest;

    private bool isVideoAvailable;

    protected override bool CheckChestReadyState()
    {
        // Both conditions must hold: the cooldown key has expired and a video is reported as
        // available.
        return PlayerData.CooldownTimes.IsOnCooldown(C_TIME_AD_CHEST_COOLDOWN_KEY) == false &&
                isVideoAvailable;
    }

    protected bool CheckHasVideoAndNoCooldown()
    {
        // True when the cooldown has expired but no video is available. In that state, Update
        // hides the chest UI.
        return PlayerData.CooldownTimes.IsOnCooldown(C_TIME_AD_CHEST_COOLDOWN_KEY) == false &&
                isVideoAvailable == false;
    }

    protected override void OnChestWillOpen()
    {
        PlayerData.CooldownTimes.SetCooldownUtcNow(C_TIME_AD_CHEST_COOLDOWN_KEY);
    }

    protected override void Update()
    {
        base.Update();

        // In this state, each element is turned off only if it is active, so repeated frames make
        // no redundant SetActive calls.
        if (CheckHasVideoAndNoCooldown())
        {
            if (chestNotReadyButton.activeSelf)
            {
                chestNotReadyButton.SetActive(false);
            }

            if (chestReadyButton.activeSelf)
            {
                chestReadyButton.SetActive(false);
            }

            if (textFreeChest.gameObject.activeSelf)
            {
                textFreeChest.gameObject.SetActive(false);
            }

            if (chestNotReadyTooltip.activeSelf)
            {
                chestNotReadyTooltip.SetActive(false);
            }

            return;
        }

        if (textFreeChest.gameObject.activeSelf == false)
        {
            textFreeChest.gameObject.SetActive(true);
        }

        // While the cooldown runs, the remaining seconds are shown as HH:MM:SS, provided the text
        // field is assigned.
        bool chestReady = CheckChestReadyState();
        if (chestReady == false)
        {
            if (textCountdownForChest != null)
            {
                var timeCountdown = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(C_TIME_AD_CHEST_COOLDOWN_KEY);
                textCountdownForChest.text = TimeToStringUtil.SecondsToStringHHMMSS(timeCountdown);
            }
        }
    }

    public void SetAdAvailable(bool adAvailable)
    {
        isVideoAvailable = adAvailable;
        // Refreshes the UI through the base controller right away, rather than waiting for the
        // next frame.
        UpdateValues();
    }

    public override void OnReadyClick()
    {
        // Ignores clicks unless the cooldown has expired and a video is available.
        bool chestReady = CheckChestReadyState();
        if (chestReady == false)
        {
            return;
        }


        FabricEvents.LogShowVideoAdEvent("Chest Timer Skip");
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnHasWatchedAd);
    }

    private void OnHasWatchedAd(bool succes)
    {
        if (succes)
        {
            // Rewards are generated before any check. If RewardManager is missing or nothing is
            // generated, the method returns before the cooldown is set, the flag is cleared or the
            // callback runs.
            var chestRewards = GameController.DataSheet.Chests.GenerateRandomChestRewards(GetChestType());

            if (RewardManager.Instance == null || chestRewards == null)
            {
                return;
            }

            // The cooldown starts before the rewards are granted.
            OnChestWillOpen();
            RewardManager.activeRewardChestType = GetChestType();
            RewardManager.Instance.Reward(RewardSource.Chest, chestRewards, "Level Select");
        }

        // Reached after a failed ad or after rewards are granted. Only the early return skips it.
        isVideoAvailable = false;

        this.OnUserHasWatchedAd?.Invoke();
    }
}
