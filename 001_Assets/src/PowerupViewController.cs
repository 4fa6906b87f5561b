/*
 * Shows up to three randomly drawn powerups before a level starts and lets the player buy each one
 * with diamonds or, for at most one slot, claim it free by watching a rewarded video. Opening the
 * view resets the per-visit flags and fills the slots. Enabling the view or regaining app focus
 * asks the ad service whether a video is ready, and the answer arrives in SetAdAvailable, which
 * may pick the free slot and then redraws everything. A purchase or reward goes through
 * ApplyPowerupForIndex: a consumable becomes the selected powerup at once, while any other waits
 * in a list that OnStartLevelButtonClicked applies to the level before saving and closing the
 * view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using FENRIREX;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public sealed class PowerupViewController : TSViewController 
{
	/// <summary>
	/// Used wherever a powerup's diamondCost is -1, both for the price label and for the actual
	/// charge.
	/// </summary>
	private const int C_defaultDiamondCost = 3;

	#region Callbacks
	/// <summary>
	/// Invoked by OnStartLevelButtonClicked after pending effects are applied and player data is
	/// saved, and before the view is popped.
	/// </summary>
	public Action onPowerupSelectedCallback;
	#endregion

	//-------------------------------------------------------------------------

	#region Properties
	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}
	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}
	#endregion

	//-------------------------------------------------------------------------

	#region Variables
	private List<DataPowerup> activePowerupData = new List<DataPowerup>();

	/// <summary>
	/// Slot index of the video being shown; OnWatchedVideoAd reads it and resets it to -1 once the
	/// result arrives.
	/// </summary>
	private int activeVideoAdIndex = -1;

	[SerializeField] private PowerupContainer powerupOne;
	[SerializeField] private PowerupContainer powerupTwo;
	[SerializeField] private PowerupContainer powerupThree;

	[Header("Text elements")]
	[SerializeField] private Text textPlayerDiamondsValue = null;
	[SerializeField] private Text textHighscore;

	[Header("Misc objects")]
	[SerializeField] private GameObject inputblockingBlackOverlay = null;
	[SerializeField] private GameObject highscoreRootObj = null;

	[Header("External objects")]
	[SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyDiamondsView = null;
	[SerializeField] private IAPStoreView storeIAPPopupView;
	[SerializeField] private SpriteCollectionSO spriteCollectionSO;

	int randomFreePowerup = -1; //if it's -1, we set it and if the video isn't available, we don't set it.
	/// <summary>
	/// Once true, SetAdAvailable and the focus handlers stop reacting, so a late ad answer does not
	/// redraw the slots after something was bought.
	/// </summary>
	bool userHasAlreadyBoughtAPowerup = false;
	bool ignoreInput = false;
	/// <summary>
	/// Seconds left before Update releases blocked input; DisableInputWithCooldown sets it to 5.
	/// </summary>
	float currentCooldownIgnoreInput = 0;

	/// <summary>
	/// Set from the ad service's answer through SetAdAvailable, and cleared when a video fails.
	/// </summary>
	bool isVideoAvailable = false;
	#endregion

	//-------------------------------------------------------------------------

	#region Implementation
	
	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);


        // The setting switches the free-video slot on. -1 means no slot chosen yet, while
        // int.MinValue turns the feature off and makes OnEnable, OnApplicationFocus and
        // ReFocusAdAvailable skip their ad checks. Neither value equals a slot index, so
        // UpdateValues marks no slot free until one is picked.
        if (DataSheet.Settings.GetBool("powerups_activate_random_rewarding_video"))
        {
            randomFreePowerup = -1;
        } else
        {
            randomFreePowerup = int.MinValue;

        }

		// Clear the flags left from a previous showing so each visit starts with paid buttons and
		// open input.
		isVideoAvailable = false;
		userHasAlreadyBoughtAPowerup = false;
		ignoreInput = false;
		
		if (inputblockingBlackOverlay != null)
		{
			inputblockingBlackOverlay.SetActive(false);
		}

        if(TutorialManager.TutorialState == TutorialManager.TutorialStates.TUTORIAL_POWERUP_MODAL)
        {
			Singleton<TutorialManager>.Instance.ShowStep ("step_14", TutorialManager.TutorialStates.TUTORIAL_LEVEL_ATTEMPT_3);
		} 

		UpdateValues();
	}

    void OnEnable()
    {
		if (isVideoAvailable)
			return;
		
        // Powerups bought on an earlier visit but never applied are dropped here.
        powerupsNeededToActivateOnStart.Clear();
        if(!userHasAlreadyBoughtAPowerup && randomFreePowerup != int.MinValue)
            StartCoroutine(ReFocusAdAvailable());
    }

	/// <summary>
	/// Draws a fresh set of three powerups on every call, so each SetAdAvailable answer redraws the
	/// slots and the diamond label.
	/// </summary>
	private void UpdateValues()
	{
		activeVideoAdIndex = -1;
		textPlayerDiamondsValue.text = PlayerData.Currencies.currencyData.diamondAmount.ToString();
        activePowerupData = DataSheet.Powerups.GetUniqueRandomPowerups(3);

		// A slot is offered free only if the list has that many entries and randomFreePowerup
		// equals its index. For example, randomFreePowerup == 1 marks only the second slot, while
		// -1 or int.MinValue marks none.
		UpdatePowerup(powerupOne, 0, activePowerupData.Count > 0 && randomFreePowerup == 0);
		UpdatePowerup(powerupTwo, 1, activePowerupData.Count > 1 && randomFreePowerup == 1);
		UpdatePowerup(powerupThree, 2, activePowerupData.Count > 2 && randomFreePowerup == 2);

		ObscuredFloat highscore = PlayerData.LevelScores.GetLevelFastestTimeById(this.PlayerData.selectedLevelIndex);
		// float.MaxValue means no time is recorded for the selected level, so the high-score block
		// is hidden.
		bool highScoreAvailable = (float)highscore != float.MaxValue;
		highscoreRootObj.SetActive(highScoreAvailable);

		if(textHighscore != null)
		{
			// Both float.MaxValue and 3600 show "00:00.00"; any other value goes through
			// SecondsToStringMMSSZZ.
			textHighscore.text = ((float)highscore != float.MaxValue && (float)highscore != 3600f) ? TimeToStringUtil.SecondsToStringMMSSZZ((float)highscore) : "00:00.00";
		}
	}


    List<DataPowerup> powerupsNeededToActivateOnStart = new List<DataPowerup>();
    /// <summary>
    /// Fills one slot's widgets from activePowerupData[index]; index must be below the list count.
    /// </summary>
    private void UpdatePowerup (PowerupContainer container, int index, bool isFreeWithVideo)
	{

		DataPowerup powerup = activePowerupData[index];

		string powerupId = powerup.identifier;
		// A free offer also needs a video to be ready right now; otherwise the slot falls back to
		// the diamond button.
		if(isFreeWithVideo)
		{
			if(!isVideoAvailable)
			{
				isFreeWithVideo = false;
			}
		}

		if(isFreeWithVideo)
		{
			// Remembering the offered powerup lets DetermineRandomFreePowerup avoid offering the
			// same one next time.
			PlayerData.previousRandomPowerupIdentifier = powerupId;
		}

		int diamondCost = powerup.diamondCost;
		// A powerup with diamondCost -1 shows and costs 3 diamonds.
		if(diamondCost == -1)
		{
			diamondCost = C_defaultDiamondCost;

		}

		// Shows again the button group that DisableButtonsAfterBuyForIndex may have hidden after
		// an earlier purchase.
		container.buttonContainer.SetActive(true);

        if (container.mainImage != null)
        {
            Sprite spr = spriteCollectionSO.GetSpriteLargeByIdentifier(powerupId);
            // If no large sprite matches the identifier, the image from the previous draw stays.
            if (spr != null)
            {
                container.mainImage.sprite = spr;
            }
        }
      
		container.textTitle.text = TSLocalization.Instance.GetTranslation(powerup.nameTranslationKey);

		container.buttonWatchVideo.gameObject.SetActive(isFreeWithVideo);
		container.buttonBuyUsingDiamonds.gameObject.SetActive(!isFreeWithVideo);

		if(container.textPowerupCount != null && container.textPowerupCount.isActiveAndEnabled)
		{
			container.textPowerupCount.text = powerup.amount + "×";
		}


		container.objectDiscountBanner.SetActive(!string.IsNullOrEmpty(powerup.saleBanner));
		if (!string.IsNullOrEmpty(powerup.saleBanner))
		{
			container.textDiscount.text = powerup.saleBanner;
		}

		//Tutorial overides
        if (TutorialManager.TutorialState != TutorialManager.TutorialStates.NOT_IN_TUTORIAL)
		{
			// During any tutorial state the diamond button is forced on, and the method returns
			// before the cost label is written.
			container.buttonWatchVideo.gameObject.SetActive(false);
			container.buttonBuyUsingDiamonds.gameObject.SetActive(true);
			return;
		}

		string diamondCostAsStr = diamondCost.ToString();

		container.textDiamondCostEnough.text = diamondCostAsStr;
	}

	/// <summary>
	/// Ignored during the tutorial. Otherwise it first closes the instant-buy popup, and if that
	/// popup is not showing it behaves like the start button.
	/// </summary>
	public override void Back()
	{
		if (TutorialManager.TutorialState != TutorialManager.TutorialStates.NOT_IN_TUTORIAL)
			return;
		
		if (instantBuyDiamondsView.IsShowing)
		{
			instantBuyDiamondsView.Hide();
			return;
		}

		OnStartLevelButtonClicked();
	}

	public void OnStartLevelButtonClicked()
	{
		if(ignoreInput)
			return;

        // Queued non-consumable powerups are applied to the level here; null entries are skipped.
        for (int i = 0; i< powerupsNeededToActivateOnStart.Count; i++)
        {
            DataPowerup powerup = powerupsNeededToActivateOnStart[i];
            if (powerup == null)
                continue;
            
            ActivatePowerupEffects(powerup);
        }

        // Saving after the effects are applied stores the inventory changes from this visit before
        // the view closes.
        Singleton<GameController>.Instance.SavePlayerData();


        if( onPowerupSelectedCallback != null)
		{
			onPowerupSelectedCallback();
		}

		if (NavigationController != null)
		{
			NavigationController.PopViewController(true);
		}
	}

	/// <summary>
	/// index is the slot position 0 to 2, matching activePowerupData.
	/// </summary>
	public void OnBuyDiamondsButtonClicked (int index)
	{
		if(ignoreInput)
			return;

		int diamondCost = activePowerupData [index].diamondCost;
		if (diamondCost == -1)
		{
			diamondCost = C_defaultDiamondCost;
		}

		// During the third-attempt tutorial step the purchase costs nothing.
		if (TutorialManager.TutorialState == TutorialManager.TutorialStates.TUTORIAL_LEVEL_ATTEMPT_3)
		{
			diamondCost = 0;
		}

		// When the player is short of diamonds, nothing is bought. The limited-offer popup opens
		// if that view exists, the cost is at most 1850 and the "limited_offer_diamonds" cooldown
		// reports active; otherwise the instant-buy popup opens with the needed cost.
		if (!PlayerData.Currencies.HasEnoughDiamondsForValue (diamondCost))
		{
			string itemForLimitedOffer = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey( "limited_offer_diamonds" );
    		bool showLimitedOfferPopup = storeIAPPopupView != null && diamondCost <= 1850 && this.PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");
        	if (showLimitedOfferPopup) 
		    {
	            storeIAPPopupView.ShowPurchaseButton(itemForLimitedOffer, true);
	            return;
	        }
			instantBuyDiamondsView.Show(diamondCost,false);
			return;
		}

		// A negative amount deducts the diamonds, and the powerup is granted only if AddDiamonds
		// returns true.
		if (PlayerData.Currencies.AddDiamonds (-diamondCost,SpilWalletUtil.Reason_ItemBought,"Powerup")) 
		{
			ApplyPowerupForIndex (index, false);
			SpilWalletUtil.SendWalletEvent (SpilWalletUtil.Reason_ItemBought);
		}
		else 
		{
			Debug.LogError ("Unable to purchase powerup " + activePowerupData [index].type + " cost: " + diamondCost);
		}

		// A tutorial purchase hides the tutorial step and starts the level at once.
		if (TutorialManager.TutorialState == TutorialManager.TutorialStates.TUTORIAL_LEVEL_ATTEMPT_3)
		{
			Singleton<TutorialManager>.Instance.HideStep("step_14");
			OnStartLevelButtonClicked ();
		}
	}

	/// <summary>
	/// Any index other than 0 or 1 hides the third slot.
	/// </summary>
	private void DisableButtonsAfterBuyForIndex(int index)
	{
		if (index == 0)
		{
			powerupOne.buttonContainer.SetActive (false);
		}
		else if (index == 1)
		{
			powerupTwo.buttonContainer.SetActive (false);
		}
		else
		{
			powerupThree.buttonContainer.SetActive (false);
		}
	}
	/// <summary>
	/// Consumables are skipped because ApplyPowerupForIndex already made them the selected powerup;
	/// for the others, LevelManager is told one was used.
	/// </summary>
	private void ActivatePowerupEffects(DataPowerup powerup)
	{
        if(powerup.isConsumable)
        {
            return;
        }

		SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed(powerup.type, false);
	}

	/// <summary>
	/// Picks the slot offered for free, and exits without a choice during the third-attempt
	/// tutorial step, when no video is ready, or when the list is empty. The loop rerolls until the
	/// pick has a non-empty identifier that differs from previousRandomPowerupIdentifier. For
	/// example, with three slots and the previous free powerup in slot 0, only slot 1 or slot 2 is
	/// kept.
	/// </summary>
	private void DetermineRandomFreePowerup() {
        if(TutorialManager.TutorialState == TutorialManager.TutorialStates.TUTORIAL_LEVEL_ATTEMPT_3)
		{
			return;
		}

		if(isVideoAvailable == false)
		{
			return;
		}

		if (activePowerupData.Count < 1)
			return;

		string identifier = string.Empty;

		do
		{
			this.randomFreePowerup = UnityEngine.Random.Range(0, activePowerupData.Count);
			identifier = activePowerupData[this.randomFreePowerup].identifier;
		} while (this.PlayerData.previousRandomPowerupIdentifier == identifier || string.IsNullOrEmpty(identifier));
	}
	#endregion

	/// <summary>
	/// Counts down the input block in unscaled time, so it keeps running when Time.timeScale is 0.
	/// At zero it hides the overlay and releases input even if no ad result has arrived.
	/// </summary>
	void Update()
	{
		if(ignoreInput)
		{
			if(currentCooldownIgnoreInput > 0)
			{
				currentCooldownIgnoreInput -= Time.unscaledDeltaTime;
			}else
			{
				ignoreInput = false;
				if (inputblockingBlackOverlay != null)
				{
					inputblockingBlackOverlay.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Blocks input for 5 seconds and shows a rewarded video; the result goes to OnWatchedVideoAd.
	/// </summary>
	public void OnWatchVideoButtonClicked(int index)
	{
		if(ignoreInput)
			return;
		
		activeVideoAdIndex = index;
		DisableInputWithCooldown();

		FabricEvents.LogShowVideoAdEvent("Powerup");

        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnWatchedVideoAd);
	}

	void DisableInputWithCooldown()
	{
		if (inputblockingBlackOverlay != null)
		{
			inputblockingBlackOverlay.SetActive(true);
		}
		ignoreInput = true;
		currentCooldownIgnoreInput = 5f;
	}

	/// <summary>
	/// On success, input is released at once and the slot's powerup is granted free. On failure, a
	/// new availability request lets SetAdAvailable redraw the slots, and input stays blocked until
	/// the countdown in Update ends.
	/// </summary>
	void OnWatchedVideoAd(bool success)
    {

		int index = activeVideoAdIndex;
		activeVideoAdIndex = -1;
		if (success) {
			ignoreInput = false;
			if (inputblockingBlackOverlay != null) {
				inputblockingBlackOverlay.SetActive (false);
			}
			if (index < activePowerupData.Count) {
                
				ApplyPowerupForIndex(index, true);
			}
		} else {

			// Most common error is video not available, then update
			isVideoAvailable = false;
			SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, SetAdAvailable);
		}      
	}

    /// <summary>
    /// Marks the visit as purchased, which stops later ad answers from redrawing the slots.
    /// </summary>
    void ApplyPowerupForIndex(int index, bool hasWatchedAd)
    {
        userHasAlreadyBoughtAPowerup = true;

        if(activePowerupData[index].isConsumable)
        {
            PlayerData.selectedPowerupIdentifier = activePowerupData[index].type;
        }else
        {
            powerupsNeededToActivateOnStart.Add(activePowerupData[index]);
        }

        // A video reward gives a reason such as "<Reason_RewardAds> - Free Powerup <type> -
        // Powerup". A purchase uses Reason_ItemBought, and OnBuyDiamondsButtonClicked sends that
        // wallet event itself.
        string reason = hasWatchedAd ? string.Format("{0} - Free Powerup {1} - {2}", SpilWalletUtil.Reason_RewardAds, activePowerupData[index].type, "Powerup") : SpilWalletUtil.Reason_ItemBought;
        PlayerData.Powerups.AddPowerupCount (activePowerupData [index].type, 1, reason, "Powerup");

        if (hasWatchedAd)
        {
			SpilWalletUtil.SendWalletEvent (reason);
        }


		// The diamond label is refreshed after the deduction, and the slot's buttons are hidden so
		// the same slot cannot be taken twice.
		textPlayerDiamondsValue.text = PlayerData.Currencies.currencyData.diamondAmount.ToString();
		DisableButtonsAfterBuyForIndex(index);
    }


	/// <summary>
	/// Callback for ad availability requests, ignored after a purchase. It picks a free slot only
	/// while none is chosen (-1), so the choice holds for the rest of the visit.
	/// </summary>
	public void SetAdAvailable(bool adAvailable)
    {
		if(userHasAlreadyBoughtAPowerup)
			return;

		isVideoAvailable = adAvailable;
        if (randomFreePowerup == -1)
        {
            DetermineRandomFreePowerup();
        }
        UpdateValues();
    }

	/// <summary>
	/// When the app regains focus, ask again for a video unless one is ready, the feature is off,
	/// or something was bought.
	/// </summary>
	private void OnApplicationFocus(bool isFocused)
	{
        if(isVideoAvailable || randomFreePowerup == int.MinValue)
		    return;
        
        if (userHasAlreadyBoughtAPowerup)
			return;


		if (isFocused)
			StartCoroutine(ReFocusAdAvailable());
	}

	/// <summary>
	/// Waits half a second of real time, then checks the off marker again before asking, because
	/// ViewWillAppear may have changed it in the meantime.
	/// </summary>
	private IEnumerator ReFocusAdAvailable() {
        yield return CoroutineUtil.WaitForSecondsRealtime (0.5f);
        if(randomFreePowerup == int.MinValue)
        yield break;

        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, SetAdAvailable );
    }

	#region Internal class PowerupContainer
	/// <summary>
	/// One slot's widgets, serialized so each of the three slots is wired in the Inspector.
	/// </summary>
	[System.Serializable]

	public class PowerupContainer
	{
        public Text textTitle;
		public Button buttonBuyUsingDiamonds;
		public Text textDiamondCostEnough;
		public Button buttonWatchVideo;
		public Button buttonOutOfDiamonds;
		public Text textDiamondCostNotEnough;
        public Text textPowerupCount;
        public GameObject objectDiscountBanner; 
        public Text textDiscount;
        public Image mainImage;
        public GameObject buttonContainer;
    }
	#endregion

	//-------------------------------------------------------------------------
}
