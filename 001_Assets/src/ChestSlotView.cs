/*
 * Shows one chest slot from the player's saved chest data and moves that slot through its Empty,
 * TapToUnlock, Timer and Openable states. Each entry point first calls CheckChestState, which
 * reads the slot at slotIndex, sets the chest sprites, the ad button and, when the state changed,
 * the per-state objects, and returns the slot data. Update polls every frame: while timing, it
 * refreshes the countdown and skip cost and moves the slot to Openable once the cooldown reaches
 * zero. Clicks start the cooldown, pay diamonds to skip it, or open the chest through
 * RewardManager, and a successful rewarded video also opens it. A static field lets only one slot
 * at a time show its tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChestSlotView : MonoBehaviour
{
	#region Inspector Fields

	[Header("External")]
	[SerializeField] LevelSelectionViewController levelSelectionViewController;

	[Header("Slot Index")]
	[SerializeField] private int slotIndex;

	[Header("Slot Objects")]
	[SerializeField] private GameObject slotEmpty;

	[SerializeField] private GameObject slotTapToUnlock;
	[SerializeField] private GameObject slotTapToUnlockWithAd;
	[SerializeField] private Text      textTapToUnlockTime;

	[SerializeField] private GameObject slotTimer;
	[SerializeField] private Text      textTimerTimeLeft;

	[SerializeField] private GameObject slotOpenable;
	[SerializeField] private Text textTimerDiamondCost;

	[Header("Images")]
	[SerializeField] private List<Image> chestImages = new List<Image>();

	[Header("SHake")]
	[SerializeField] private List<UITweener> chestTweens = new List<UITweener>();
	[SerializeField] private Sprite spriteBronze;
	[SerializeField] private Sprite spriteSilver;
	[SerializeField] private Sprite spriteGold;

	[Header("Tooltip Panel")]
	[SerializeField] private GameObject     objectTooltip;
	[SerializeField] private TSEffectsGroup tooltipIn;
	[SerializeField] private TSEffectsGroup tooltipOut;

    #endregion


	#region GameController : Shortcut

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	#endregion


	#region Private Fields

	/// <summary>
	/// Shared by all slots, so starting a tooltip on one slot first closes the tooltip on the slot
	/// set here before; it keeps referring to the last slot even after that tooltip has ended.
	/// </summary>
	private static ChestSlotView currentSlotWithActiveTooltip;

	/// <summary>
	/// Last gold chest duration that Update wrote into the unlock text, so the text is only
	/// reformatted when the duration for the next gold opening changes; it starts as a zero
	/// TimeSpan.
	/// </summary>
	private TimeSpan previousStartingTimeSpan;

	private Coroutine tooltipRoutine;
	/// <summary>
	/// Set from outside through SetIsVideoAvailable and cleared after every ad result; for bronze
	/// and silver chests it decides whether the ad unlock button shows.
	/// </summary>
	private bool isVideoAvailable;

    /// <summary>
    /// Raised after every ad callback, whether the video succeeded or not.
    /// </summary>
    public System.Action OnUserHasWatchedAd;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Syncs the slot visuals with the saved data as soon as the slot is enabled, and hides a
	/// tooltip left open.
	/// </summary>
	private void OnEnable()
	{
		CheckChestState();

		StopShowingTooltip();
	}

	private ChestType?                        previousChestType;
	/// <summary>
	/// Null until the first CheckChestState, so that call always sets the state objects; afterwards
	/// the state objects, unlock text and tweens are only touched when the state differs from this
	/// value.
	/// </summary>
	private PlayerChestDataModel.SlotState?   previousSlotState;

	private void Update()
	{
		PlayerChestDataModel.PlayerChestSlotData playerChestSlotData = CheckChestState();

		if(playerChestSlotData.slotState == PlayerChestDataModel.SlotState.Timer)
		{
			string cooldownString          = GetCooldownString(playerChestSlotData.chestType);
			int    timeLeftOnCooldownInSec = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(cooldownString);

			textTimerTimeLeft.text = TimeToStringUtil.SecondsToStringHHMMSS(timeLeftOnCooldownInSec);

			// Once the cooldown runs out the slot becomes Openable; the visuals follow on the next
			// CheckChestState call, at the start of the next frame.
			if(timeLeftOnCooldownInSec <= 0)
			{
			    PlayerData.Chests.SetSlot(slotIndex, PlayerChestDataModel.SlotState.Openable);
            }

			// Recomputed every frame, so the skip price falls as the remaining time shrinks.
			textTimerDiamondCost.text = GetDiamondCostForTimer().ToString();
		}
		else if(playerChestSlotData.chestType == ChestType.Gold && playerChestSlotData.slotState == PlayerChestDataModel.SlotState.TapToUnlock)
		{
			// Gold unlock time depends on how many gold chests were opened; looking up count plus
			// one gives the duration of the next opening, e.g. after 2 openings it reads the entry
			// for 3.
			TimeSpan currentStartingTimeSpan =
				DataSheet.CooldownTimes.GetGoldChestTimePerTimesOpened(PlayerData.Chests.GetNumberOfGoldChestsOpened() + 1);

			if(previousStartingTimeSpan != currentStartingTimeSpan)
			{
				// The translation is used as a format string that receives the hour count.
				var text = Singleton<TSLocalization>.Instance.GetTranslation("hours_txt");
				textTapToUnlockTime.text = string.Format(text, currentStartingTimeSpan.TotalHours);
				previousStartingTimeSpan = currentStartingTimeSpan;
			}
		}
    }

    public void ViewWillDisappear()
    {
		StopShowingTooltip();
    }

    #endregion


    #region Input

    /// <summary>
    /// Only runs CheckChestState, which refreshes the visuals; no action follows for any state.
    /// </summary>
    public void OnEmptyClick()
	{
		var playerChestSlotData = CheckChestState();
		if(playerChestSlotData.slotState != PlayerChestDataModel.SlotState.Empty)
			return;
	}

	public void OnTapToUnlockClick()
	{
		var playerChestSlotData = CheckChestState();
		if(playerChestSlotData.slotState != PlayerChestDataModel.SlotState.TapToUnlock)
			return;

		// When CanStartSlotTimer refuses, the tooltip is shown instead and no data changes.
		if(PlayerData.Chests.CanStartSlotTimer() == false)
		{
			StartShowingTooltip();
			return;
		}

		// Counting the gold opening here advances the count that Update uses for the next gold
		// chest's displayed duration.
		if(playerChestSlotData.chestType == ChestType.Gold)
		{
			PlayerData.Chests.IncrementGoldChestsOpened();
		}

		// Cooldowns are keyed by the chest type string, not by slot index, so slots holding the
		// same chest type share one cooldown entry.
		PlayerData.CooldownTimes.SetCooldownUtcNow(GetCooldownString(playerChestSlotData.chestType));
		PlayerData.Chests.SetSlot(slotIndex, PlayerChestDataModel.SlotState.Timer);

		GameController.Instance.SavePlayerData();
	}

	/// <summary>
	/// Closes the previous slot's tooltip first; if that slot is this one, its running routine is
	/// stopped before a new one starts.
	/// </summary>
	private void StartShowingTooltip()
	{
		if(currentSlotWithActiveTooltip != null)
		{
			currentSlotWithActiveTooltip.StopShowingTooltip();
		}

		currentSlotWithActiveTooltip = this;
		tooltipRoutine = StartCoroutine(ToolTipRoutine());
	}

	/// <summary>
	/// Shows the tooltip for 3 seconds, plays the out effect, waits 0.2 seconds for it, then hides
	/// it.
	/// </summary>
	private IEnumerator ToolTipRoutine()
	{
		if(objectTooltip != null) objectTooltip.SetActive(true);

		if(tooltipIn != null) tooltipIn.Play();

		yield return CoroutineUtil.WaitForSecondsRealtime(3.0f);

		if(tooltipOut != null) tooltipOut.Play();

		yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);

		StopShowingTooltip();
	}

	/// <summary>
	/// Also works when no tooltip is showing, because both steps are null-checked.
	/// </summary>
	private void StopShowingTooltip()
	{
		if(objectTooltip != null) objectTooltip.SetActive(false);
		if(tooltipRoutine != null) StopCoroutine(tooltipRoutine);
		tooltipRoutine = null;
	}

	/// <summary>
	/// Example: a setting of 60 and 125 seconds left gives ceil(2.08) = 3 diamonds; 0 seconds left
	/// costs 0. A missing, unparsable or non-positive setting leaves the divisor at or below 0 and
	/// returns the fixed 50.
	/// </summary>
	private int GetDiamondCostForTimer()
	{
		var playerChestSlotData          = CheckChestState();
		var cooldownString               = GetCooldownString(playerChestSlotData.chestType);
		var timeLeftOnCooldownInSeconds  = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(cooldownString);

		// Diamond cost is based on seconds per diamond cost
		var secondsPerDiamondCostString  = DataSheet.Settings.Get("chest_skiptimer_seconds_per_diamond_cost");
		var secondsPerDiamondCost        = 0;
		int.TryParse(secondsPerDiamondCostString, out secondsPerDiamondCost);

		if(secondsPerDiamondCost <= 0)
		{
			return 50;
		}

		// Float division followed by a ceiling makes any partial block of seconds cost a full
		// diamond.
		var ceilDiamondCost              = Mathf.CeilToInt((float)timeLeftOnCooldownInSeconds / secondsPerDiamondCost);

		return ceilDiamondCost;

	}


	/// <summary>
	/// Without enough diamonds the store opens with the needed amount; otherwise the diamonds are
	/// spent, the slot becomes Openable and is opened at once.
	/// </summary>
	public void OnTimerClick()
	{
		var playerChestSlotData = CheckChestState();
		if(playerChestSlotData.slotState != PlayerChestDataModel.SlotState.Timer)
			return;

		int numberOfDiamonds = GetDiamondCostForTimer();

		bool hasEnough = PlayerData.Currencies.HasEnoughDiamondsForValue(numberOfDiamonds);

		if(hasEnough == false)
		{
			OnGoToStoreDiamonds(numberOfDiamonds);
			return;
		}

		// Spends by adding a negative amount; the chest type is appended to the transaction label.
		bool success = PlayerData.Currencies.AddDiamonds(-numberOfDiamonds, "Chest Timer Skip " + playerChestSlotData.chestType, "Level Select", true);

		if(success)
		{
            SpilWalletUtil.SendWalletEvent("Chest Timer Skip " + playerChestSlotData.chestType);
            PlayerData.Chests.SetSlot(slotIndex, PlayerChestDataModel.SlotState.Openable);

			// Opening right away means no second tap is needed; OnOpenableClick also saves the
			// player data.
			OnOpenableClick();
		}
	}

	/// <summary>
	/// Generates rewards before clearing the slot, empties the slot as Unknown/Empty, sets the
	/// static chest type before calling Reward, then saves.
	/// </summary>
	public void OnOpenableClick(bool hasUsedAds = false)
	{
		var playerChestSlotData = CheckChestState();
		if(playerChestSlotData.slotState != PlayerChestDataModel.SlotState.Openable)
			return;

		var chestRewards = GameController.DataSheet.Chests.GenerateRandomChestRewards(playerChestSlotData.chestType);

		// Returning here leaves the slot Openable, so it can be opened again later.
		if(SingleSceneSingleton<RewardManager>.Instance == null || chestRewards == null)
			return;

		PlayerData.Chests.SetSlot(slotIndex, ChestType.Unknown, PlayerChestDataModel.SlotState.Empty);
		RewardManager.activeRewardChestType = playerChestSlotData.chestType;

		SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Chest, chestRewards, "Level Select");

		GameController.Instance.SavePlayerData();
	}

    #endregion


    #region Check

    /// <summary>
    /// Bronze, Silver and Gold map to their sprites and any other type sets the images to null. The
    /// ad button shows only for bronze or silver chests while a video is available, and SetActive
    /// is only called when activeSelf differs.
    /// </summary>
    private PlayerChestDataModel.PlayerChestSlotData CheckChestState()
	{
		var playerChestSlotData = PlayerData.Chests.GetSlot(slotIndex);
		var chestType = playerChestSlotData.chestType;

		// Check chest type
		if(previousChestType.HasValue == false || previousChestType.Value != chestType)
		{
			for (int i = 0; i < chestImages.Count; i++) 
			{
				Sprite spriteToGo = null;
				switch(chestType)
				{
				case ChestType.Bronze: 	spriteToGo = spriteBronze; 	break;
				case ChestType.Silver: 	spriteToGo = spriteSilver; 	break;
				case ChestType.Gold: 	spriteToGo = spriteGold; 	break;
				}
				chestImages[i].sprite = spriteToGo;
			}
		}

		// Check slot state
		var slotState = playerChestSlotData.slotState;

		//Check Ads state
		bool isBronzeOrSilverChest = chestType == ChestType.Bronze || chestType == ChestType.Silver;

		if (isBronzeOrSilverChest)
		{
			if(slotTapToUnlockWithAd.activeSelf != isVideoAvailable)
				slotTapToUnlockWithAd.SetActive(isVideoAvailable);			
		}
		else
		{
			if (slotTapToUnlockWithAd.activeSelf) 
			{
				slotTapToUnlockWithAd.SetActive(false);
			}
		}

		// For the four known states exactly one of the four objects is active.
		if(previousSlotState.HasValue == false || previousSlotState.Value != slotState)
		{
			slotEmpty.SetActive(slotState == PlayerChestDataModel.SlotState.Empty);
			slotTapToUnlock.SetActive(slotState == PlayerChestDataModel.SlotState.TapToUnlock);
			slotTimer.SetActive(slotState == PlayerChestDataModel.SlotState.Timer);
			slotOpenable.SetActive(slotState == PlayerChestDataModel.SlotState.Openable);

			// Set text
			if(slotState == PlayerChestDataModel.SlotState.TapToUnlock)
			{
				// Uses the base duration for the chest type; for gold chests Update replaces it
				// with the count-based duration when that differs from previousStartingTimeSpan.
				var startingTimeSpan = DataSheet.CooldownTimes.GetTimeById(GetCooldownString(chestType));
				var hoursTranslation = Singleton<TSLocalization>.Instance.GetTranslation("hours_txt");

				textTapToUnlockTime.text = String.Format(hoursTranslation, startingTimeSpan.TotalHours);
			}

			// Start shake animation when state is openable, stop when state is not.
			foreach (var tween in chestTweens) 
			{
				if(slotState == PlayerChestDataModel.SlotState.Openable)
				{
					tween.PlayForward();
				}
				else
				{
					tween.ResetToBeginningManual();
				}
			}

			previousSlotState = slotState;
		}

		return playerChestSlotData;
	}

	#endregion

	/// <summary>
	/// Does nothing when no controller is assigned.
	/// </summary>
	private void OnGoToStoreDiamonds(int diamondCost)
    {
        if (levelSelectionViewController != null)
            levelSelectionViewController.OnGoToStoreDiamonds(diamondCost);
    }

    #region Chest Type

    /// <summary>
    /// The same key serves both the player's cooldown record and the data sheet durations; Unknown
    /// or any other type gives an empty string.
    /// </summary>
    private static string GetCooldownString(ChestType chestType)
	{
		switch(chestType)
		{
		case ChestType.Bronze: 	return "bronze_chest_open_duration";
		case ChestType.Silver:  return "silver_chest_open_duration";
		case ChestType.Gold: 	return "gold_chest_open_duration";
		}

		return string.Empty;
	}

    #endregion


    #region Watch Video With Ad

    /// <summary>
    /// Ignored while no video is available; otherwise logs the event and shows a rewarded video
    /// with OnWatchedVideoAd as callback.
    /// </summary>
    public void OnWatchVideoButtonClicked()
    {
        if (isVideoAvailable == false)
            return;

        FabricEvents.LogShowVideoAdEvent("Chest Open Level Select");
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnWatchedVideoAd);
    }

    /// <summary>
    /// On success the slot is forced to Openable whatever its state, e.g. TapToUnlock, and opened
    /// at once; the flag is cleared and the event raised in both cases.
    /// </summary>
    private void OnWatchedVideoAd(bool success)
    {
        if(success)
        {
            CheckChestState();
            PlayerData.Chests.SetSlot(slotIndex, PlayerChestDataModel.SlotState.Openable);
            OnOpenableClick(true);
        }
        isVideoAvailable = false;
        if (OnUserHasWatchedAd != null)
            OnUserHasWatchedAd();
    }

    public void SetIsVideoAvailable(bool available)
    {
        isVideoAvailable = available;
    }

    #endregion
}
