/*
 * Drives a level detail screen for the selected level. On appear it fills the normal panel with
 * the required level, ticket cost, best time, stars, name, diamond state and a ride comparison.
 * When a login token exists, it then fetches top scores through a short-lived per-level cache and
 * writes them into five ranking rows. currentPanel is the shared state every update method writes
 * to, so it must be assigned before UpdateValues runs. ignoreButtons blocks repeated taps until
 * the view reappears or a Facebook login answers, and isGoingBack decides whether the world map is
 * hidden when the view leaves.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectViewController : TSViewController
{
    #region View Elements
    [SerializeField]
    private SelectionViewController selectionViewController;
    [SerializeField]
    private LevelSelectViewPanel normalPanel;
    [SerializeField]
    private LevelSelectViewPanel recommendedPanel;
    [SerializeField]
    private EarlyUnlockNextLevelViewPanel earlyunlockPanel;
    #endregion View Elements

    /// <summary>
    /// Panel that every update method writes into; ViewWillAppear sets it to normalPanel, and only
    /// UpdateValues checks it for null before dereferencing it.
    /// </summary>
    private LevelSelectViewPanel currentPanel;

    /// <summary>
    /// Set by the button handlers to drop repeated taps; cleared in ViewDidAppear, in
    /// FacebookLoginResponse and on the no-internet path of the Facebook button.
    /// </summary>
    private bool ignoreButtons;
    /// <summary>
    /// True only after Back gets past its tutorial check; while set, ViewWillDisappear leaves the
    /// world map showing, and ViewWillAppear clears it for each new appearance.
    /// </summary>
    private bool isGoingBack;

    /// <summary>
    /// Seconds a cached leaderboard stays usable, compared against Time.time in UpdateScores.
    /// </summary>
    private const int scoreRefreshTime = 10;

    /// <summary>
    /// Both lists start with five blank entries so the five-entry check in
    /// OnScoreGroupSelectionChanged can pass before any server data arrives; worldRankings is
    /// replaced wholesale by each non-null result.
    /// </summary>
    private List<ScoreRankResponse> friendRankings = new List<ScoreRankResponse> { new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse() };
    private List<ScoreRankResponse> worldRankings = new List<ScoreRankResponse> { new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse(), new ScoreRankResponse() };
    private ObscuredInt ticketsToPlay = 0;
    /// <summary>
    /// Read in ViewWillAppear to choose between showing the early-unlock panel and backing straight
    /// out of the view.
    /// </summary>
    private bool needToShowEarlyUnlockScreen = true;

    // Cache to keep scores from fetching multiple times in one session.
    private class ScoreCache
    {
        public int levelId;
        public List<ScoreRankResponse> rankings;
        public float timestamp;
        public ScoreCache(int levelId, List<ScoreRankResponse> rankings, float timestamp)
        {
            // A null list becomes empty so readers of rankings need not test for null; an empty
            // list later fails the five-entry check and leads to placeholder rows.
            if (rankings == null)
            {
                rankings = new List<ScoreRankResponse>();
            }

            this.levelId = levelId;
            this.rankings = rankings;
            this.timestamp = timestamp;
        }
    }

    /// <summary>
    /// Holds at most one entry per level, because OnLeaderboardRetrieved removes any entry for the
    /// level before adding the new one.
    /// </summary>
    private List<ScoreCache> scoreCaches = new List<ScoreCache>();

    private SocialNetworkWrapper SocialNetwork
    {
        get
        {
            return SocialNetworkWrapper.Instance;
        }
    }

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
    #region ViewController Callbacks

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // Detaches the score-group handler from the panel shown last time before currentPanel is
        // reassigned, so the old panel stops calling into this controller.
        if (currentPanel != null)
        {
            currentPanel.buttonGroupScoreSelection.OnOptionSelected -= OnScoreGroupSelectionChanged;
        }

        isGoingBack = false;

        currentPanel = normalPanel;
        // UpdateValues runs first and leaves placeholder rows with the rankings container hidden;
        // UpdateScores reveals the container once results come from cache or server.
        UpdateValues();
        if (!string.IsNullOrEmpty(PlayerData.LoginToken))
        {
            UpdateScores();
        }

        // When the flag is false the view pops itself at once through Back, which does nothing
        // while a tutorial is active.
        if (needToShowEarlyUnlockScreen)
        {
            ShowEarlyUnlockScreen();
        }
        else
        {
            Back();
        }
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // Force clear the ignore flag because we might have this view active while the trophy
        // popup is on top of it right before. The this view will never receive the "ViewDidAppear"
        // call (since it's not the active view) and won't have reset the ignore flag while it's here.
        ignoreButtons = false;

        GameController.Instance.ShowWorldmapView();
    }

    public override void ViewWillDisappear(bool animated)
    {
        if (currentPanel != null)
        {
            currentPanel.buttonGroupScoreSelection.OnOptionSelected -= OnScoreGroupSelectionChanged;
        }

        if (TutorialManager.TutorialState == 8)
        {
            TutorialManager.Instance.HideStep("step_8");
        }

        if (!isGoingBack)
        {
            // Hide the splash screens (only if we aren't going one view back)
            GameController.Instance.HideWorldmapView();
        }

        base.ViewWillDisappear(animated);
    }

    public void SetValuesEarlyUnlockScreen(bool adsAvailable, int levelId, System.Action onHasWatchedAd)
    {
        // Passes Back as the panel's last callback, so the panel can close this view through the
        // same tutorial-guarded path.
        earlyunlockPanel.SetValues(adsAvailable, levelId, onHasWatchedAd, Back);
    }

    private void ShowEarlyUnlockScreen()
    {
        // Early Unlock Section
        earlyunlockPanel.gameObject.SetActive(needToShowEarlyUnlockScreen);
    }
    #endregion

    #region MonoBehaviour Methods
    void OnEnable()
    {
        // Subscribed while enabled so a skin reload backs out of this view; OnDisable unsubscribes
        // and first checks that GameController.Instance is not null.
        GameController.Instance.onSkinShouldReload += OnSkinShouldReload;
    }

    void OnDisable()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.onSkinShouldReload -= OnSkinShouldReload;
        }
    }
    #endregion

    private void OnSkinShouldReload()
    {
        // Only backs out while a NavigationController is attached.
        if (NavigationController != null)
        {
            Back();
        }
    }

    private void UpdateValues()
    {
        // Quits before touching any label when the panel or game data is missing; each label below
        // is also optional and skipped when unassigned.
        if (currentPanel == null || PlayerData == null || DataSheet == null)
        {
            return;
        }

        // Rankings

        bool facebookConnected = !string.IsNullOrEmpty(PlayerData.LoginToken);

        if (currentPanel.objectFacebookOverRankingsContainer != null)
        {
            // Show the button for facebook login
            currentPanel.objectFacebookOverRankingsContainer.SetActive(!facebookConnected);
        }

        if (currentPanel.objectRankingsContainer != null)
        {
            // Rankings stay hidden here even when logged in; OnLeaderboardRetrieved turns them on
            // once scores arrive.
            currentPanel.objectRankingsContainer.SetActive(false);
        }

        // Required player level
        ObscuredInt playerLevel = PlayerData.Experience.PlayerLevel;
        ObscuredInt requiredLevel = DataSheet.Levels.GetRequiredLevel(PlayerData.selectedLevelIndex);

        if (currentPanel.textRequiredLevel != null)
        {
            currentPanel.textRequiredLevel.text = requiredLevel.ToString();
        }

        // Tickets
        ticketsToPlay = DataSheet.Levels.GetTicketsToPlayById(PlayerData.selectedLevelIndex);

        // The cost is kept in ticketsToPlay and written to both the enough and not-enough labels.
        if (currentPanel.textLevelTicketCostEnough != null)
        {
            currentPanel.textLevelTicketCostEnough.text = ticketsToPlay.ToString();
        }

        if (currentPanel.textLevelTicketCostNotEnough != null)
        {
            currentPanel.textLevelTicketCostNotEnough.text = ticketsToPlay.ToString();
        }

        // Fastest Time
        ObscuredFloat fastestTime = PlayerData.LevelScores.GetLevelFastestTimeById(PlayerData.selectedLevelIndex);

        if (currentPanel.textLevelScore != null)
        {
            // Shows 00:00.00 when the stored fastest time is float.MaxValue or exactly 3600
            // seconds; any other value goes through SecondsToStringMMSSZZ.
            currentPanel.textLevelScore.text = (fastestTime == float.MaxValue || fastestTime == 60.0f * 60.0f) ? "00:00.00" : TimeToStringUtil.SecondsToStringMMSSZZ(fastestTime);
        }

        // Quality
        ObscuredInt stars = DataSheet.Levels.GetLevelStarCountByTime(PlayerData.selectedLevelIndex, fastestTime);

        // Stars light up cumulatively: with 2 stars the first two images show and the third is
        // hidden.
        if (currentPanel.starOneImage != null)
        {
            currentPanel.starOneImage.gameObject.SetActive(stars > 0);
        }

        if (currentPanel.starTwoImage != null)
        {
            currentPanel.starTwoImage.gameObject.SetActive(stars > 1);
        }

        if (currentPanel.starThreeImage != null)
        {
            currentPanel.starThreeImage.gameObject.SetActive(stars > 2);
        }

        if (currentPanel.textLevelName != null)
        {
            // Name
            currentPanel.textLevelName.text = DataSheet.Levels.GetLevelName(PlayerData.selectedLevelIndex).ToUpper();
        }

        // Diamond

        ObscuredBool diamondCollected = PlayerData.LevelScores.GetDiamondCollectedById(PlayerData.selectedLevelIndex);

        if (currentPanel.objectDiamondUnlocked != null)
        {
            currentPanel.objectDiamondUnlocked.SetActive(diamondCollected);
        }

        // Ranking
        OnScoreGroupSelectionChanged(-1);
        // The -1 call above matches neither ranking branch, so the rows reset to numbered
        // placeholders; the ride preview is refreshed last.
        UpdateRidePreview();
    }

    /// <summary>
    /// Utility method for updating the ride preview for the selected level. Checks how well the
    /// selected ride (from player data) suits the selected level.
    /// </summary>
    private void UpdateRidePreview()
    {
        // Ride
        string mySelectedRideIdentifier = string.Empty;

        // With no main skin the identifier stays empty, and that empty identifier is what the
        // portrait lookup and the stats check receive.
        if (PlayerData.RideSkinSelections.mainSelectedSkin != null)
        {
            mySelectedRideIdentifier = (string)PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }

        string recommendedRideIdentifier = DataSheet.Levels.GetRecommendedRideById(PlayerData.selectedLevelIndex);

        // Portrait
        if (currentPanel.imageMyRide != null && mySelectedRideIdentifier != currentPanel.previousSelectedRideIdentifier)
        {
            // The portrait is reloaded only when the identifier differs from the one remembered on
            // the panel, so repeated appearances with the same ride skip Resources.Load; a missing
            // asset clears the image rather than keeping the old sprite.
            string rideFileName = "GUI/Rides/Large/" + mySelectedRideIdentifier;
            Sprite rideSprite = Resources.Load<Sprite>(rideFileName);

            if (rideSprite != null)
            {
                currentPanel.imageMyRide.sprite = rideSprite;
            }
            else
            {
                currentPanel.imageMyRide.sprite = null;
            }

            currentPanel.previousSelectedRideIdentifier = mySelectedRideIdentifier;
        }

        // Same change check for the recommended ride, using a separate remembered identifier on
        // the panel.
        if (currentPanel.imageSelectedRide != null && recommendedRideIdentifier != currentPanel.previouslyRecommendedRideIdentifier)
        {
            // Ride
            string rideFileName = "GUI/Rides/Large/" + recommendedRideIdentifier;
            Sprite rideSprite = Resources.Load<Sprite>(rideFileName);

            if (rideSprite != null)
            {
                currentPanel.imageSelectedRide.sprite = rideSprite;
            }
            else
            {
                currentPanel.imageSelectedRide.sprite = null;
            }

            currentPanel.previouslyRecommendedRideIdentifier = recommendedRideIdentifier;
        }

        bool isRecommendedRide = DataSheet.Rides.CheckRecommendedStats(mySelectedRideIdentifier, PlayerData.selectedLevelIndex, false);

        // One result drives three indicators: thumbs up when it matches, thumbs down and the alert
        // when it does not.
        if (currentPanel.objectMyRideThumbsUp != null)
        {
            currentPanel.objectMyRideThumbsUp.SetActive(isRecommendedRide);
        }

        if (currentPanel.objectMyRideThumbsDown != null)
        {
            currentPanel.objectMyRideThumbsDown.SetActive(!isRecommendedRide);
        }

        if (currentPanel.objectRecommendedRideAlert != null)
        {
            currentPanel.objectRecommendedRideAlert.SetActive(!isRecommendedRide);
        }

        if (currentPanel.buttonStart != null)
        {
            // The start button is shown whatever the ride check returned.
            currentPanel.buttonStart.SetActive(true);
        }
    }

    private void UpdateScores()
    {
        // We use caching for storing level score data, because these requests can
        // be many and might take a long time, and then delay the viewcontroller pop animation
        // This also minimizes requests to the server in the same game session

        int levelId = PlayerData.selectedLevelIndex;

        // Use the cached scores, if any...
        bool usedCache = false;
        // Example: a level cached at Time.time 100 is reused for calls before 110; at 112 no entry
        // qualifies and a server request goes out. Reusing an entry also re-stores it through
        // OnLeaderboardRetrieved with the current time, so its ten-second window restarts.
        for (int i = 0; i < scoreCaches.Count; ++i)
        {
            float currentTime = scoreCaches[i].timestamp + scoreRefreshTime;
            if (scoreCaches[i].levelId == levelId && Time.time < currentTime)
            {
                // In this case we still had a time left on the cache for this level,
                // and use it instead of sending another request to the server
                OnLeaderboardRetrieved(scoreCaches[i].rankings, levelId);
                usedCache = true;
                break;
            }
        }

        // The callback captures levelId from this call, so the result is cached under the level
        // that was requested even if the selection changes before it arrives.
        if (!usedCache)
        {
            // Send the score fetch request
            LeaderboardController.Instance.RetrieveScores(levelId, 0, 5, true, delegate (List<ScoreRankResponse> rankings)
            {
                OnLeaderboardRetrieved(rankings, levelId);
            });
        }
    }

    private void OnLeaderboardRetrieved(List<ScoreRankResponse> rankings, int levelId)
    {
        bool facebookConnected = !string.IsNullOrEmpty(PlayerData.LoginToken);

        // Container visibility follows login state before the null check, so a failed request
        // still shows the rankings area with whatever rows it already held.
        if (currentPanel.objectRankingsContainer != null)
        {
            currentPanel.objectRankingsContainer.SetActive(facebookConnected);
        }

        // Server probably didn't respond, leave empty rankings in that case
        if (rankings == null)
        {
            return;
        }

        // Store request in cache
        if (scoreCaches == null)
        {
            scoreCaches = new List<ScoreCache>();
        }

        // Replacing instead of appending keeps one entry per level and gives it a fresh timestamp.
        int idx = scoreCaches.FindIndex(sc => sc.levelId == levelId);
        if (idx != -1)
        {
            scoreCaches.RemoveAt(idx);
        }

        scoreCaches.Add(new ScoreCache(levelId, rankings, Time.time));

        int rankingType = 0 ; // 0 for world ranking, 1 for friend ranking --> will always be world

        if (rankingType == 0)
        {
            worldRankings = rankings;
        }
        else
        {
            friendRankings = rankings;
        }

        // Example: a result with three entries replaces worldRankings, fails the five-entry check
        // and leaves placeholder rows; five or more fill the rows from the first five.
        OnScoreGroupSelectionChanged(rankingType);
    }

    private void OnScoreGroupSelectionChanged(int selectedIndex)
    {
        // Real rows are written only when the panel has at least five row widgets and the list has
        // at least five entries. Any other index, or a short list, falls through to numbered
        // placeholder rows, and only the fifth of those receives true as its last argument.
        // Without a ranking group or with fewer than five widgets, nothing changes.
        if (selectedIndex == 0 && currentPanel.rankingGroup != null && currentPanel.rankingGroup.ranksInGroup.Length >= 5 && worldRankings.Count >= 5)
        {
            currentPanel.rankingGroup.ranksInGroup[0].SetRanking(worldRankings[0]);
            currentPanel.rankingGroup.ranksInGroup[1].SetRanking(worldRankings[1]);
            currentPanel.rankingGroup.ranksInGroup[2].SetRanking(worldRankings[2]);
            currentPanel.rankingGroup.ranksInGroup[3].SetRanking(worldRankings[3]);
            currentPanel.rankingGroup.ranksInGroup[4].SetRanking(worldRankings[4]);
        }
        else if (selectedIndex == 1 && currentPanel.rankingGroup != null && currentPanel.rankingGroup.ranksInGroup.Length >= 5 && worldRankings.Count >= 5)
        {
            currentPanel.rankingGroup.ranksInGroup[0].SetRanking(worldRankings[0]);
            currentPanel.rankingGroup.ranksInGroup[1].SetRanking(worldRankings[1]);
            currentPanel.rankingGroup.ranksInGroup[2].SetRanking(worldRankings[2]);
            currentPanel.rankingGroup.ranksInGroup[3].SetRanking(worldRankings[3]);
            currentPanel.rankingGroup.ranksInGroup[4].SetRanking(worldRankings[4]);
        }
        else if (currentPanel.rankingGroup != null && currentPanel.rankingGroup.ranksInGroup.Length >= 5)
        {
            currentPanel.rankingGroup.ranksInGroup[0].SetRanking("0", string.Empty, 0.0f, false);
            currentPanel.rankingGroup.ranksInGroup[1].SetRanking("1", string.Empty, 0.0f, false);
            currentPanel.rankingGroup.ranksInGroup[2].SetRanking("2", string.Empty, 0.0f, false);
            currentPanel.rankingGroup.ranksInGroup[3].SetRanking("3", string.Empty, 0.0f, false);
            currentPanel.rankingGroup.ranksInGroup[4].SetRanking("4", string.Empty, 0.0f, true);
        }
    }

    #region OnClick Methods

    public void OnClosebuttonClicked()
    {
        Back();
    }

    public override void Back()
    {
        // Tutorial override here 
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        isGoingBack = true;
        base.Back();
    }

    public void OnStartLevelButtonClicked()
    {
        if (ignoreButtons)
        {
            return;
        }
        ignoreButtons = true;

        // Sets up the selection screen for ride choice on a normal level and pushes it;
        // ignoreButtons stays set until this view's ViewDidAppear runs again.
        if (NavigationController != null)
        {
            selectionViewController.SetSelection(LevelSelectionType.Normal, SelectionViewController.SelectionType.Ride);
            NavigationController.PushViewController(selectionViewController, true);
        }
    }

    public void OnRideSelectButtonClicked()
    {
        if (ignoreButtons)
        {
            return;
        }
        ignoreButtons = true;

        // Calls base.Back directly, skipping this class's tutorial check and not setting
        // isGoingBack, so ViewWillDisappear hides the world map.
        PlayerData.navigateToTokenTwo = NavigateToType.Select_Ride_FromPopup;
        base.Back();
    }

    #region Facebook
    private void FacebookLoginResponse(bool success, string errorMessage)
    {
        // Runs whether or not login succeeded; UpdateValues then shows or hides the Facebook
        // button by token, and scores are fetched only if a token now exists.
        ignoreButtons = false;

        UpdateValues();

        //Fetch scores if facebook connected
        if (!string.IsNullOrEmpty(PlayerData.LoginToken))
        {
            UpdateScores();
        }
    }

    public void OnConnectWithFacebookButtonClick()
    {
        if (ignoreButtons)
        {
            return;
        }
        ignoreButtons = true;

        // Without connectivity the lock is released at once and an error popup shown, since no
        // login is started and no callback would clear it.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ignoreButtons = false;
            PopupUtil.Show("error_nointernet", true);
            return;
        }

        SocialNetwork.LoginToNetwork(TSSocialNetwork.Facebook, FacebookLoginResponse);
    }
    #endregion
    #endregion
}
