/*
 * Shows a leaderboard panel for the current level, or a Facebook connect prompt when the player
 * counts as logged out. ViewWillAppear subscribes to the score-selection radio group and requests
 * scores, and ViewWillDisappear unsubscribes, so selection events only arrive while the view is
 * up. Scores come from LeaderboardController in normal mode or SocialLeaderboards in multiplayer
 * mode. Both answer through OnLeaderboardRetrieved, which stores the list and redraws the rank
 * rows via OnScoreGroupSelectionChanged. A Facebook login runs UpdateValues again and, if a token
 * was obtained, requests scores once more.
 */
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public sealed class RankingsDisplayViewController : TSViewController {

# pragma warning disable 0649 // Field never assigned to, will always have default value null / 0

	[SerializeField] private VisualRankingGroup rankingGroup;
	[SerializeField] private TSRadioButtonGroup buttonGroupScoreSelection;
	[SerializeField] private GameObject objectRankingsContainer;
	[SerializeField] private GameObject objectFacebookInFrontOfRankingsContainer;

# pragma warning restore 0649

	/// <summary>
	/// Five blank entries, so rows can be drawn before any server response arrives.
	/// </summary>
	private List<ScoreRankResponse> friendRankings = new List<ScoreRankResponse>() { new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse() };
	private List<ScoreRankResponse> worldRankings = new List<ScoreRankResponse>() { new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse() };

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	private SocialNetworkWrapper SocialNetwork { get { return Singleton<SocialNetworkWrapper>.Instance; } }
	private GameController GameController { get { return Singleton<GameController>.Instance; } }

	public override void ViewWillAppear(bool animated) {
		base.ViewWillAppear(animated);
		buttonGroupScoreSelection.OnOptionSelected += OnScoreGroupSelectionChanged;
		UpdateValues();
	}

	public override void ViewWillDisappear(bool animated) {
		buttonGroupScoreSelection.OnOptionSelected -= OnScoreGroupSelectionChanged;
		base.ViewWillDisappear(animated);
	}

	private void UpdateValues() {
		// Multiplayer and daily challenge count as logged in even without a login token, so those
		// modes never show the connect prompt.
		var isLoggedIn = !string.IsNullOrEmpty(PlayerData.LoginToken) || GameController.GameMode == GameMode.Multiplayer;
		if (GameController.GameMode == GameMode.DailyChallenge)
		{
		    isLoggedIn = true;
		}
		
		if (objectRankingsContainer != null) {
			objectRankingsContainer.SetActive(isLoggedIn);
		}
		if (objectFacebookInFrontOfRankingsContainer != null) {
			objectFacebookInFrontOfRankingsContainer.SetActive(!isLoggedIn);
		}

		// Only normal and multiplayer modes request scores. Daily challenge and other modes keep
		// whatever rows are already shown.
		if (GameController.GameMode == GameMode.Normal) {
			Singleton<LeaderboardController>.Instance.RetrieveScores((int)PlayerData.selectedLevelIndex, 0, 5, true, OnLeaderboardRetrieved);
		} else if (GameController.GameMode == GameMode.Multiplayer) {
			Singleton<SocialLeaderboards>.Instance.RetrieveScores((int)PlayerData.selectedLevelIndex, OnLeaderboardRetrieved);
		}
	}

	private void FacebookLoginResponse(bool success, string errorMessage) {
		UpdateValues();

		// Requests scores only when the login produced a token, whatever the game mode.
		if (!string.IsNullOrEmpty(PlayerData.LoginToken)) {
			Singleton<LeaderboardController>.Instance.RetrieveScores((int)PlayerData.selectedLevelIndex, 0, 5, true, OnLeaderboardRetrieved);
		}
	}

	public void OnConnectWithFacebookButtonClick() {
		// Without network reachability an error popup is shown and no login is attempted.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			PopupUtil.Show("error_nointernet", true);
			return;
		}
		SocialNetwork.LoginToNetwork(TSSocialNetwork.Facebook, FacebookLoginResponse);
	}

	private void OnLeaderboardRetrieved(List<ScoreRankResponse> rankings) {
		var isLoggedIn = !string.IsNullOrEmpty(PlayerData.LoginToken) || GameController.GameMode == GameMode.Multiplayer;
		if (GameController.GameMode == GameMode.DailyChallenge)
		{
		    isLoggedIn = true;
		}
		
		if (objectRankingsContainer != null) {
			objectRankingsContainer.SetActive(isLoggedIn);
		}

		// A null or empty result leaves the previously drawn rows in place.
		if (rankings == null || rankings.Count == 0) {
			return;
		}

		int index = 0;

		if (index == 0) {
			worldRankings = rankings;
		} else {
			friendRankings = rankings;
		}
		OnScoreGroupSelectionChanged(index);
	}

	private void OnScoreGroupSelectionChanged(int selectedIndex) {
		if (selectedIndex == 0) {
			int count = worldRankings.Count;
			// Stops at whichever is shorter, the list or the row slots. For example, 5 rankings
			// into 3 slots fills 3 rows.
			for (int i = 0; i < count && i < rankingGroup.ranksInGroup.Length; i++) {
				rankingGroup.ranksInGroup[i].SetRanking(worldRankings[i]);
			}
		} else if (selectedIndex == 1) {
			int count = worldRankings.Count;
			for (int i = 0; i < count && i < rankingGroup.ranksInGroup.Length; i++) {
				rankingGroup.ranksInGroup[i].SetRanking(worldRankings[i]);
			}
		} else {
			int count = worldRankings.Count;
			for (int i = 0; i < count && i < rankingGroup.ranksInGroup.Length; i++) {
				// Any other selection fills the rows with placeholders labelled by slot index, an
				// empty second string and zero.
				rankingGroup.ranksInGroup[i].SetRanking(i.ToString(), string.Empty, 0, false);
			}
		}
	}

	[Exposed("Button Close")]
	public void OnClosebuttonClicked() {
		Back();
	}

	public override void Back() {
		NavigationController.PopNavigationController(true);
	}
}
