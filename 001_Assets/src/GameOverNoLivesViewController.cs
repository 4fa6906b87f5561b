/*
 * Runs the game-over screen shown when the player has no lives left. It offers a retry that costs
 * a ticket, or a return to the main menu. ViewWillAppear sets isShowing and asks the ad SDK
 * whether a reward video can be played. ViewWillDisappear clears isShowing, and each button
 * handler returns early while it is false. In user-created mode a retry resets the level for free.
 * In other modes it spends one ticket, and if that charge fails it hands the cached isAdAvailable
 * and two callbacks to TicketUtil.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class GameOverNoLivesViewController : TSViewController {

# pragma warning disable 0649 // Field never assigned to, will always have default value null / 0

	[SerializeField] private GameObject menuNormalRetryTicketIcon;

# pragma warning restore 0649

	/// <summary>
	/// Guards the button handlers so clicks only act between ViewWillAppear and ViewWillDisappear.
	/// </summary>
	private bool isShowing;
	private bool isAdAvailable;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private GameController GameController { get { return Singleton<GameController>.Instance; } }

	public override void ViewWillAppear(bool animated) {
		base.ViewWillAppear(animated);
		menuNormalRetryTicketIcon.SetActive(GameController.GameMode != GameMode.UserCreated);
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

	/// <summary>
	/// Refreshes isAdAvailable one real-time second after the app regains focus.
	/// </summary>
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
			// Same reset and pop sequence as the paid branch below, but no ticket is checked or
			// spent.
			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint(null, new Vector3(), new Quaternion());
			SingleSceneSingleton<LevelManager>.Instance.ResetGame(true, true);
			NavigationController.PopViewController(true);
		} else {
			int ticketCost = 1;
			// Holds the result of HasEnoughTicketsForValue, so the branch below only tries to
			// charge when that check returns true.
			bool notEnoughTickets = PlayerData.Currencies.HasEnoughTicketsForValue(ticketCost);

			// The charge is AddTickets with a negated cost. The && short-circuits, so nothing is
			// charged when the check fails, and a false return from AddTickets also falls through
			// to the not-enough-tickets flow.
			if (notEnoughTickets && PlayerData.Currencies.AddTickets(-ticketCost, "Retry Game", "Game Over Out of Lives", true)) {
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
			PlayerData.Currencies.AddTickets(ticketAmount, SpilWalletUtil.Reason_RewardAds, "Game Over Out of Lives", true, true);
			SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_RewardAds);
			// Re-entering the retry handler spends the ticket just granted. It still returns early
			// if the view has stopped showing meanwhile.
			OnRetryButtonClick();
		} else {
			// Treats the ad as unavailable until the fresh request below answers.
			isAdAvailable = false;
			SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (success2) => {
				isAdAvailable = success2;
			});
		}
	}

	private void OnPopupToStore() {
		PlayerData.navigateToToken = NavigateToType.Store;
		Singleton<GameController>.Instance.LoadMainMenuScene();
	}

	public void OnMenuButtonClick() {
		if (!isShowing) {
			return;
		}
		// Picks where the main menu opens: the world map for normal levels, the stored source
		// screen for user-created levels, and no target otherwise.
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
		OnMenuButtonClick();
	}
}
