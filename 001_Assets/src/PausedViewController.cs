/*
 * Controls the pause screen. It picks which menu to show for endless, tutorial or normal play,
 * displays the game time, and handles the continue, retry, menu and skip-tutorial buttons.
 * isShowing is set at the end of ViewWillAppear and cleared in ViewWillDisappear, and each button
 * handler ignores clicks outside that window. Retries outside user-created mode cost one ticket.
 * When the charge fails, TicketUtil receives the cached isAdAvailable plus callbacks that either
 * grant a ticket after a video and retry, or open the store. Leaving sets navigateToToken on
 * PlayerData before the main menu scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;
using StringExt;

public sealed class PausedViewController : TSViewController {

# pragma warning disable 0649 // Field never assigned to, will always have default value null / 0

	[SerializeField] private GameObject menuMultiplayer;
	[SerializeField] private GameObject menuNormal;
	[SerializeField] private GameObject menuNormalRetryTicketIcon;
	[SerializeField] private GameObject menuTutorial;
	[SerializeField] private Text timerTextGraphic;

# pragma warning restore 0649

	private bool isShowing;
	private bool isAdAvailable;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private GameController GameController { get { return Singleton<GameController>.Instance; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	public override void ViewWillAppear(bool animated) {
		base.ViewWillAppear(animated);

		// Returns before isShowing is set, so if a dependency is missing every button stays inert
		// for this showing.
		if (GameController == null || SingleSceneSingleton<LevelManager>.Instance == null || DataSheet == null) {
			return;
		}

		bool isTutorial = TutorialManager.TutorialState != TutorialState.NONE;
		bool isEndlessMode = GameController.IsEndlessMode();

		// Endless mode shows the multiplayer menu whatever the tutorial state. The tutorial menu
		// shows only outside endless mode, and the normal menu only when neither applies.
		menuMultiplayer.SetActive(isEndlessMode);
		menuNormal.SetActive(!isTutorial && !isEndlessMode);
		menuNormalRetryTicketIcon.SetActive(GameController.GameMode != GameMode.UserCreated);
		menuTutorial.SetActive(isTutorial && !isEndlessMode);

		// Unity's implicit bool on the Text is false when it is unassigned or destroyed.
		if (timerTextGraphic && SingleSceneSingleton<LevelManager>.Instance.scoreManager != null) {
			float displayedTime = (float)SingleSceneSingleton<LevelManager>.Instance.scoreManager.GameTime;
			if (isEndlessMode) {
				if (GameController.GameMode == GameMode.Multiplayer) {
					// Endless modes show time remaining instead of time elapsed. For example, a
					// 300-second limit with 120 seconds played shows 180 seconds. The limit comes
					// from the multiplayer or daily-challenge setting depending on mode.
					displayedTime = DataSheet.Settings.GetInt("multiplayer_max_time_in_seconds") - displayedTime;
				} else {
					displayedTime = DataSheet.Settings.GetInt("dailychallenge_max_time_in_seconds") - displayedTime;
				}
			}
			timerTextGraphic.text = TimeToStringUtil.SecondsToStringMMSSZZ(displayedTime);
		}

		isShowing = true;

		SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (success) => {
			isAdAvailable = success;
		});
	}

	private void OnApplicationFocus(bool isFocused) {
		if (isFocused) {
			StartCoroutine(ReFocusAdAvailable());
		}
	}

	private IEnumerator ReFocusAdAvailable() {
		yield return CoroutineUtil.WaitForSecondsRealtime(1);
		SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (success) => {
			isAdAvailable = success;
		});
	}

	public override void ViewWillDisappear(bool animated) {
		isShowing = false;
		base.ViewWillDisappear(animated);
	}

	public void OnRetryButtonClick() {
		if (!isShowing) {
			return;
		}

		if (GameController.GameMode == GameMode.UserCreated) {
			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(null, new Vector3(), new Quaternion());
			SingleSceneSingleton<LevelManager>.Instance.ResetGame(true, true);
			NavigationController.PopViewController(true);
		} else {
			int ticketCost = 1;
			bool notEnoughTickets = PlayerData.Currencies.HasEnoughTicketsForValue(ticketCost);

			// A negated AddTickets is the charge, attempted only when HasEnoughTicketsForValue
			// returned true. A false result from either leads to the ticket-shortage flow.
			if (notEnoughTickets && PlayerData.Currencies.AddTickets(-ticketCost, "Retry Game", "Game Paused", true)) {
				SpilWalletUtil.SendWalletEvent("Retry Game");

				SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(null, new Vector3(), new Quaternion());
				SingleSceneSingleton<LevelManager>.Instance.ResetGame(true, true);
				NavigationController.PopViewController(true);
			} else {
				TicketUtil.HandleNotEnoughTickets(isAdAvailable, OnVideoWatched, OnPopupToStore);
			}
		}
	}

	private void OnVideoWatched(bool success) {
		if (success) {
			int ticketAmount = 1;
			PlayerData.Currencies.AddTickets(ticketAmount, SpilWalletUtil.Reason_RewardAds, "Game Paused", true, true);
			SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_RewardAds);
			// Re-entering the retry handler spends the ticket just granted.
			OnRetryButtonClick();
		} else {
			// isAdAvailable keeps its previous value until this request answers.
			SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (success2) => {
				isAdAvailable = success2;
			});
		}
	}

	private void OnPopupToStore() {
		PlayerData.navigateToToken = NavigateToType.Store;
		Singleton<GameController>.Instance.LoadMainMenuScene();
	}

	public void OnContinueButtonClick() {
		if (!isShowing) {
			return;
		}
		// The level manager is told through HidePause before this view is popped.
		SingleSceneSingleton<LevelManager>.Instance.HidePause();
		NavigationController.PopViewController(true);
	}

	public void OnMenuButtonClick() {
		if (!isShowing) {
			return;
		}

		if (GameController.GameMode == GameMode.Normal) {
			PlayerData.navigateToToken = NavigateToType.Worldmap;
		} else if (GameController.GameMode == GameMode.UserCreated) {
			PlayerData.navigateToToken = PlayerData.userCreatedSource;
		} else {
			PlayerData.navigateToToken = NavigateToType.None;
		}
		// A tryout identifier starting with "CH_" or "RI_" overrides the destination chosen above.
		// It routes to the world map and then character selection, and flags the return from a
		// tryout session.
		string currentonCurrentTryoutToken = PlayerData.TryOuts.CurrentTryingOutIdentifier;
		if (!string.IsNullOrEmpty(currentonCurrentTryoutToken)) {
			bool isTryoutCharacterToken = !string.IsNullOrEmpty(currentonCurrentTryoutToken) && currentonCurrentTryoutToken.StartsWithFast("CH_");
			bool isTryoutRideToken = !string.IsNullOrEmpty(currentonCurrentTryoutToken) && currentonCurrentTryoutToken.StartsWithFast("RI_");
			if (isTryoutCharacterToken || isTryoutRideToken) {
				PlayerData.TryOuts.IsComingBackFromTryoutSession = true;
				PlayerData.navigateToToken = NavigateToType.Worldmap;
				PlayerData.navigateToTokenTwo = NavigateToType.Select_Character;
			}
		}
		Singleton<GameController>.Instance.LoadMainMenuScene(false, true, true);
	}

	public void OnSkipTutorialButtonClick() {
		if (!isShowing) {
			return;
		}
		// Only a yes callback is wired, so cancelling just closes the popup.
		PopupUtil.Show("PopupSkipTutorial", true, OnSkipYes, null);
	}

	private void OnSkipYes() {
		// Ends the tutorial before loading the main menu with no navigation target.
		Singleton<TutorialManager>.Instance.EndTutorial();
		PlayerData.navigateToToken = NavigateToType.None;
		Singleton<GameController>.Instance.LoadMainMenuScene();
	}

	/// <summary>
	/// Back resumes play instead of leaving the level.
	/// </summary>
	public override void Back() {
		OnContinueButtonClick();
	}
}
