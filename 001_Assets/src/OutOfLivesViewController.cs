/*
 * Runs the out-of-lives screen, where the player can refill lives by reward video or by diamonds,
 * retry the level for a ticket, or leave to the menu. ViewWillAppear fills labels and toggles
 * through UpdateValues. In endless modes, ViewDidAppear starts a countdown bar that Update drains
 * with unscaled time. Video availability arrives asynchronously through RequestAvailableResponse,
 * which records isVideoAvailable and swaps the enabled and disabled video buttons. The
 * isRefillingWithVideo flag tells OnVideoWatched whether a finished video should refill lives or
 * grant a ticket for a retry. Successful paths end in GoBackToGame, which resets the level and
 * pops this view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public sealed class OutOfLivesViewController : TSViewController {

# pragma warning disable 0649 // Field never assigned to, will always have default value null / 0

	[SerializeField] private CanvasGroup vcCanvasGroup;
	[SerializeField] private Text textDiamondsAmount;
	[SerializeField] private GameObject objectVideoNormal;
	[SerializeField] private GameObject objectVideoDisabled;
	[SerializeField] private GameObject objectDiamondNormal;
	[SerializeField] private GameObject objectDiamondDisabled;
	[SerializeField] private Text textDiamondsButtonCostNormal;
	[SerializeField] private Text textDiamondsButtonCostDisabled;
	[SerializeField] private Text textLivesRefillAmount;
	[SerializeField] private Text textLivesRefillAmountEndless;
	[SerializeField] private GameObject objectRewardsNormal;
	[SerializeField] private GameObject objectRewardsNoPowerup;
	[SerializeField] private GameObject objectMenuButtons;
	[SerializeField] private GameObject objectMenuTimer;
	[SerializeField] private Image timerBarTimeLeft;
	[SerializeField] private GameObject objectTicketCostIcon;

	[Header("External elements")]
	[SerializeField] private IAPInstantBuyCurrencyPopupView instantBuyDiamondPopupView;
	[SerializeField] private IAPStoreView storeIAPPopupView;

# pragma warning restore 0649

	/// <summary>
	/// Seconds left on the endless-mode countdown. UpdateValues resets it to the full duration and
	/// Update decrements it.
	/// </summary>
	private float timerTimeLeft;
	private bool runTimer;
	private bool isVideoAvailable;
	/// <summary>
	/// Set only by OnRefillByVideoClick. A video started from the ticket-shortage flow therefore
	/// reaches OnVideoWatched with it false and grants a ticket instead of refilling lives.
	/// </summary>
	private bool isRefillingWithVideo;
	/// <summary>
	/// Full countdown length, used as the divisor for the bar fill. For example, 3.75 seconds left
	/// gives a fillAmount of 0.5.
	/// </summary>
	private float totalTimeForTimerInSeconds = 7.5f;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private GameController GameController { get { return Singleton<GameController>.Instance; } }

	public override void ViewWillAppear(bool animated) {
		base.ViewWillAppear(animated);

		vcCanvasGroup.alpha = 1f;
		UpdateValues();
		objectDiamondDisabled.SetActive(false);
		objectDiamondNormal.SetActive(true);
	}

	private void OnApplicationFocus(bool isFocused) {
		if (isFocused) {
			StartCoroutine(ReFocusAdAvailable());
		}
	}

	private IEnumerator ReFocusAdAvailable() {
		yield return CoroutineUtil.WaitForSecondsRealtime(1);
		LevelManager levelManager = SingleSceneSingleton<LevelManager>.Instance;
		// Once lives were refilled with a video in this level, no new availability request is
		// made, so the video button stays disabled.
		if (levelManager != null && levelManager.LivesRefilledWithVideoWatched) {
			yield break;
		}
		SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
	}

	private void RequestAvailableResponse(bool available) {
		isVideoAvailable = available;
		// The SDK callback can arrive after the view's objects are destroyed. Unity's overloaded
		// == reports destroyed objects as null, so the method stops here, but the flag is still
		// recorded.
		if (gameObject == null || objectVideoNormal == null || objectVideoDisabled == null) {
			return;
		}
		objectVideoNormal.SetActive(isVideoAvailable);
		objectVideoDisabled.SetActive(!isVideoAvailable);
	}

	public override void ViewDidAppear(bool animated) {
		base.ViewDidAppear(animated);

		if (GameController.IsEndlessMode()) {
			runTimer = true;
		}
	}

	public override void ViewWillDisappear(bool animated) {
		// Clearing availability on hide means a video click is ignored until the next availability
		// answer.
		isVideoAvailable = false;
		base.ViewWillDisappear(animated);
	}

	private void Update() {
		if (runTimer) {
			// Unscaled time keeps the countdown moving even when Time.timeScale is 0.
			timerTimeLeft -= Time.unscaledDeltaTime;
			// On expiry the bar is emptied and the timer stops. Nothing else is triggered here.
			if (timerTimeLeft <= 0f) {
				timerBarTimeLeft.fillAmount = 0f;
				runTimer = false;
			} else {
				timerBarTimeLeft.fillAmount = timerTimeLeft / totalTimeForTimerInSeconds;
			}
		}
	}

	private void GoBackToGame(bool didGameRestart, bool checkPowerups) {
		// Does nothing when either the level manager or the navigation controller is missing.
		if (SingleSceneSingleton<LevelManager>.Instance != null && NavigationController != null) {
			SingleSceneSingleton<LevelManager>.Instance.ResetGame(didGameRestart, checkPowerups);
			NavigationController.PopViewController(true);
		}
	}

	private void UpdateValues() {
		int amountInt = (int)PlayerData.Currencies.currencyData.diamondAmount;
		// Int32.Parse throws if the setting is missing or not an integer.
		int diamondRefillCost = Int32.Parse(DataSheet.Settings.Get("lives_refill_diamondcost"));

		textDiamondsAmount.text = amountInt.ToString();
		textDiamondsButtonCostNormal.text = diamondRefillCost.ToString();
		textDiamondsButtonCostDisabled.text = diamondRefillCost.ToString();

		// Fallback value. Endless and tutorial modes replace it from settings, and normal play
		// keeps it only if a character, upgrade or effect lookup below returns null.
		string livesAmountString = "4";

		if (GameController.IsEndlessMode()) {
			livesAmountString = DataSheet.Settings.Get("lives_starting_amount_endless");
		} else if (TutorialManager.TutorialState != TutorialState.NONE) {
			livesAmountString = DataSheet.Settings.Get("lives_starting_amount_tutorial");

		} else {
			string id = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
			DataCharacter dataCharacter = DataSheet.Characters.GetCharacterById(id);
			PlayerCharacterUnlock unlockCharacter = PlayerData.CharacterUnlocks.GetCharacterById(id);
			if (dataCharacter != null && unlockCharacter != null) {
				// The lives count comes from the selected skin's third stat. The base value plus
				// the player's upgrade count gives a level; for example, base 2 with 1 upgrade
				// looks up stat-upgrade level 3. That row's effect value2 is then rounded to the
				// displayed count.
				int statAInt = (int)dataCharacter.startingStatThree + (int)unlockCharacter.statThreeUpgradeCounter;
				DataStatUpgrade upgradeStatRow = DataSheet.StatUpgrades.GetStatUpgradeForLevel(statAInt);
				if (upgradeStatRow != null) {
					var effect = upgradeStatRow.GetStatEffect(true, 3);
					if (effect != null) {
						var parsed = Mathf.RoundToInt(effect.value2);
						livesAmountString = parsed.ToString();
					}
				}
			}
		}

		textLivesRefillAmount.text = "×" + livesAmountString;
		textLivesRefillAmountEndless.text = "x" + livesAmountString;

		if (SingleSceneSingleton<LevelManager>.Instance.LivesRefilledWithVideoWatched) {
			objectVideoNormal.SetActive(false);
			objectVideoDisabled.SetActive(true);
		} else {
			// Shows the disabled video button immediately, so it cannot be pressed before the SDK
			// answers.
			RequestAvailableResponse(false);
			SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
		}

		bool isNormalMode = GameController.GameMode == GameMode.Normal;
		bool isEndlessMode = GameController.IsEndlessMode();

		// User-created levels share the no-powerup reward panel with endless modes, while the menu
		// buttons and the timer depend only on endless mode.
		bool hideMenuWhenEndlessMode = GameController.GameMode == GameMode.UserCreated;
		objectMenuButtons.SetActive(!isEndlessMode);
		objectMenuTimer.SetActive(isEndlessMode);
		objectRewardsNormal.SetActive(!isEndlessMode && !hideMenuWhenEndlessMode);
		objectRewardsNoPowerup.SetActive(isEndlessMode || hideMenuWhenEndlessMode);
		// The ticket cost icon shows for normal and endless modes, and is hidden in every other
		// mode.
		objectTicketCostIcon.SetActive(isNormalMode || isEndlessMode);
		// The timer is primed here but only starts running in ViewDidAppear.
		timerTimeLeft = totalTimeForTimerInSeconds;
		timerBarTimeLeft.fillAmount = 1f;
	}

	public void OnRefillByVideoClick() {
		// Playback is blocked either by the availability flag or by the disabled button being
		// active.
		if (!isVideoAvailable || objectVideoDisabled.activeSelf) {
			return;
		}
		// Stops the countdown while the video plays. OnVideoWatched restarts it in endless modes.
		runTimer = false;
		isRefillingWithVideo = true;
		FabricEvents.LogShowVideoAdEvent("Ticket Refill ( Out of lives screen )");
		SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnVideoWatched);
	}

	public void OnRefillByDiamondsClick() {
		int diamondRefillCost = Int32.Parse(DataSheet.Settings.Get("lives_refill_diamondcost"));

		// AddDiamonds with the negated cost is the charge. A false return means no refill, and the
		// player is led to a purchase offer instead.
		if (!PlayerData.Currencies.AddDiamonds(-diamondRefillCost, "Refill Lives", "Out of Lives", true)) {
			string identifier = DataSheet.StoreItems.GetStoreIAPByLimitedOffeyKey("limited_offer_diamonds");
			// The limited offer is used only when the store popup exists, the cost is at most
			// 1850, and IsOnCooldown returns true for the offer key. Otherwise the instant-buy
			// popup for this exact cost is tried, and then a generic popup.
			bool isDiamondOfferAvailable = storeIAPPopupView != null && diamondRefillCost <= 1850 && PlayerData.CooldownTimes.IsOnCooldown("limited_offer_diamonds");
			if (isDiamondOfferAvailable) {
				storeIAPPopupView.ShowPurchaseButton(identifier, true);
			} else if (instantBuyDiamondPopupView != null) {
				instantBuyDiamondPopupView.Show(diamondRefillCost, false);
			} else {
				PopupUtil.Show("purchase_notenoughdiamonds", true, OnPopupToStore, OnPopupCancelled);
			}
		} else {
			// In normal mode the diamond refill is also reported to the level manager as a shield
			// powerup use.
			if (GameController.GameMode == GameMode.Normal) {
				SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed("PU_Shield");
			}

			SpilWalletUtil.SendWalletEvent("Refill Lives");
			// Lives are restored before GoBackToGame, which is called with didGameRestart false,
			// unlike the retry path.
			SingleSceneSingleton<LevelManager>.Instance.SetLivesToInitialAmount();
			GoBackToGame(false, false);
		}
	}

	public void OnRetryButtonClick() {
		int ticketCost = 1;
		// During a tutorial the retry is charged zero tickets.
		if (TutorialManager.TutorialState != TutorialState.NONE) {
			ticketCost = 0;
		}

		// Holds the result of HasEnoughTicketsForValue. The else-if below only charges when it is
		// true, and the user-created branch ignores it.
		bool notEnoughTickets = PlayerData.Currencies.HasEnoughTicketsForValue(ticketCost);

		if (GameController.GameMode == GameMode.UserCreated) {
			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(null, new Vector3(), new Quaternion());
			SingleSceneSingleton<LevelManager>.Instance.SetLivesToInitialAmount(true);
			GoBackToGame(true, true);
		} else if (notEnoughTickets && PlayerData.Currencies.AddTickets(-ticketCost, "Retry Game", "Out of Lives", true)) {
			SpilWalletUtil.SendWalletEvent("Retry Game");

			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(null, new Vector3(), new Quaternion());
			SingleSceneSingleton<LevelManager>.Instance.SetLivesToInitialAmount(true);
			GoBackToGame(true, true);
		} else {
			// This screen also passes OnPopupCancelled to the ticket-shortage flow.
			TicketUtil.HandleNotEnoughTickets(isVideoAvailable, OnVideoWatched, OnPopupToStore, OnPopupCancelled);
		}
	}

	private void OnVideoWatched(bool success) {
		// The video callback can arrive after the level or player data are gone. In that case
		// nothing is changed.
		if (SingleSceneSingleton<LevelManager>.Instance == null || PlayerData == null) {
			return;
		}
		// After any video result the video button is disabled. On failure, the availability
		// request below may re-enable it.
		if (objectVideoNormal != null && objectVideoDisabled != null) {
			objectVideoNormal.SetActive(false);
			objectVideoDisabled.SetActive(true);
		}
		// Restarts the countdown that OnRefillByVideoClick stopped.
		if (GameController.IsEndlessMode()) {
			runTimer = true;
		}

		if (success) {
			if (isRefillingWithVideo) {
				// Cleared first, so a later video from the ticket flow is not treated as a refill.
				isRefillingWithVideo = false;
				if (GameController.GameMode == GameMode.Normal) {
					SingleSceneSingleton<LevelManager>.Instance.OnPowerupUsed("PU_Shield");
				}
				SingleSceneSingleton<LevelManager>.Instance.SetLivesToInitialAmount(false, true);
				GoBackToGame(false, false);
			} else {
				int ticketAmount = 1;
				PlayerData.Currencies.AddTickets(ticketAmount, "Refill Lives", "Out of Lives", true);
				SpilWalletUtil.SendWalletEvent("Retry Game");
				// Re-entering the retry handler spends the ticket just granted.
				OnRetryButtonClick();
			}
		} else {
			RequestAvailableResponse(false);
			SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, RequestAvailableResponse);
		}
	}

	private void OnPopupToStore() {
		PlayerData.navigateToToken = NavigateToType.Store;
		Singleton<GameController>.Instance.LoadMainMenuScene();
	}

	private void OnPopupCancelled() {
	}

	public void OnMenuButtonClick() {
		if (GameController.GameMode == GameMode.Normal) {
			PlayerData.navigateToToken = NavigateToType.Worldmap;
		} else if (GameController.GameMode == GameMode.UserCreated) {
			PlayerData.navigateToToken = PlayerData.userCreatedSource;
		} else {
			PlayerData.navigateToToken = NavigateToType.None;
		}
		Singleton<GameController>.Instance.LoadMainMenuScene(false, true, true);
	}

	public override void Back() {
		// While the instant-buy popup is open, Back only closes it and stays on this screen.
		if (instantBuyDiamondPopupView.IsShowing) {
			instantBuyDiamondPopupView.Hide();
			return;
		}
		OnMenuButtonClick();
	}
}
