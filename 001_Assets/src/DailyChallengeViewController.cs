/*
 * Drives the daily challenge screen: it shows the prizes, yesterday's winners, the league tabs,
 * the race buttons and a countdown to the next day for the league currently set on the shared
 * DailyChallengeController. ViewWillAppear initialises the challenge mode and opens the match list
 * on the highest unlocked league. Every league change goes through ClickedLeagueTab, which redraws
 * the screen with UpdateValues both right away and again as the callback passed to the table view
 * reload. Update polls the controller each frame to toggle the loading button and to refresh the
 * timer.
 */
using System;
using System.Collections.Generic;
using ExtensionMethods;
using SpilGames.Unity.Base.SDK;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeViewController : TSViewController
{
    [Header("Internal elements")]
    [SerializeField]
    private DailyChallengeTableViewHandler dailychallengeTableviewHandler;
    
    [Header("Text")]
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text timeleftText;
    [SerializeField]
    private DailyPrizeObject firstprize;
    [SerializeField]
    private DailyPrizeObject secondprize;
    [SerializeField]
    private DailyPrizeObject thirdprize;
    [SerializeField]
    private Text leagueIsLowerText;
    [SerializeField]
    private Text requiredLevelForLeagueText;
    [SerializeField]
    private Text playerLevelText;
    [SerializeField]
    private Text raceDiamondText;
    [SerializeField]
    private Text raceTriesAmountLeftText;

    [Header("Images & Sprites")] 
    [SerializeField]
    private Image headerImageObject;
    
    [SerializeField] 
    private Sprite bronzeHeaderSprite;
    [SerializeField] 
    private Sprite silverHeaderSprite;
    [SerializeField] 
    private Sprite goldHeaderSprite;

    
    [Header("GameObject")]
    [SerializeField]
    private GameObject timeleftParentObject;
    [SerializeField]
    private Button loadingButton;
    [SerializeField]
    private GameObject raceButtonParentObject;
    [SerializeField]
    private GameObject notificationContainerObject;
    [SerializeField]
    private GameObject raceButtonWithDiamondsParentObj;
    [SerializeField]
    private GameObject raceButtonParentObj;
    [SerializeField]
    private GameObject raceNumberOfTriesParentObj;
    [SerializeField]
    private GameObject previousWinnersParentObj;

    [Header("External Elements.")]
    [SerializeField]
    private SelectionViewController selectionViewController;
    [SerializeField]
    private DailyChallengeRewardsPopupViewController dailychallengeRewardViewController;
    [SerializeField] 
    private IAPInstantBuyCurrencyPopupView instantBuyDiamondPopupView;

    /// <summary>
    /// Holds the back handler this view installs on PlayerStatsViewController, so ViewWillDisappear
    /// can tell whether the shared back action still belongs to this view.
    /// </summary>
    private Action externalBackButtonAction;

    [Header("List")]
    [SerializeField]
    private List<LeagueTabObject> leagueTabs = new List<LeagueTabObject>();
    [SerializeField]
    private List<LeagueTabObject> leagueIcons = new List<LeagueTabObject>();
    
    /// <summary>
    /// One slot in the yesterday's winners list. The list index is the rank minus one, so index 0
    /// shows rank 1.
    /// </summary>
    [Serializable]
    public class YesterdayTopPlayerEntry
    {
        public GameObject parentObj;
        public GameObject playerlevelParentObj;
        public Text playerName;
        public Text playerLevel;
    }

    [SerializeField]
    private List<YesterdayTopPlayerEntry> yesterdayTopPlayers = new List<YesterdayTopPlayerEntry>();

    /// <summary>
    /// Used as midnight of the next day when the time left is computed. Subtracting the server time
    /// of day from it gives the seconds until the day changes.
    /// </summary>
    private static TimeSpan dayTimeSpan = new TimeSpan(days: 1, hours: 0, minutes: 0, seconds: 0);
    /// <summary>
    /// Sentinel for "no server time yet". The timer stays hidden while the controller's ServerTime
    /// still equals this value.
    /// </summary>
    private static DateTime defaultDateTime = default;
    /// <summary>
    /// Last server time drawn on the timer. The text is rebuilt only when the controller reports a
    /// different value.
    /// </summary>
    private DateTime lastServerTime = DateTime.Now;
    /// <summary>
    /// Both values start at -1 and are filled from the settings sheet in Awake. A value of -1 also
    /// counts as "no daily limit" in UpdateValues.
    /// </summary>
    private int maxPerDayRaces = -1;
    private int raceDiamondPrice = -1;

    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;
    
    private DailyChallengeController DailyChallengeController => Singleton<DailyChallengeController>.Instance;

    /// <summary>
    /// Reads the race limit and diamond price once. Every later UpdateValues call uses these cached
    /// numbers.
    /// </summary>
    private void Awake()
    {
        maxPerDayRaces = DataSheet.Settings.GetInt("dailychallenge_race_max_per_day");
        raceDiamondPrice = DataSheet.Settings.GetInt("dailychallenge_race_diamonds");
    }

    /// <summary>
    /// Hides the timer each time the view is enabled. UpdateTimerValue shows it again once a server
    /// time has arrived.
    /// </summary>
    private void OnEnable()
    {
        if (timeleftParentObject != null)
        {
            timeleftParentObject.SetActive(false);
        }
    }

    /// <summary>
    /// Always opens on the highest league the player has unlocked. forceUpdateValues makes the
    /// screen redraw even when the controller already had that league set.
    /// </summary>
    private void OpenMatchList()
    {
        dailychallengeTableviewHandler.gameObject.SetActive(true);
        DailyChallengeLeague highesUnlockedLeague = DataSheet.DailyChallengeLeagues.GetHighestUnlockedLeague();
        ClickedLeagueTab(highesUnlockedLeague, forceUpdateValues: true);
    }

    private void CloseMatchList()
    {
        dailychallengeTableviewHandler.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Returns at once when the list is empty, which leaves the winners panel as it was. Otherwise
    /// it hides every slot and then fills only the entries for the selected league.
    /// </summary>
    private void UpdateTop3Players()
    {
        var currentLeague = DailyChallengeController.League;
        List<TopPlayerData> topPlayerArray = DailyChallengeController.YesterdaysTopPlayerList;
        var currentLeagueString = DataDailyChallengeLeaguesModel.GetLeagueString(currentLeague);

        if (topPlayerArray.Count < 1)
        {
            return;
        }

        previousWinnersParentObj.SetActive(true);
        
        for (int i = 0; i < yesterdayTopPlayers.Count; i++)
        {
            YesterdayTopPlayerEntry topPlayer = yesterdayTopPlayers[i];
            topPlayer.parentObj.SetActive(false);
        }

        int numberOfTopPlayersEntered = 0;
        for (int i = 0; i < topPlayerArray.Count; i++)
        {
            TopPlayerData topPlayerData = topPlayerArray[i];
            if (topPlayerData == null)
            {
                continue;
            }

            // The list can hold winners from several leagues, so entries whose league string
            // differs from the selected one are skipped.
            if (topPlayerData.leagueName != currentLeagueString)
            {
                continue;
            }

            // Ranks are 1-based. Rank 1 fills slot 0, and a rank of 0 or a rank past the last slot
            // fails the range check and is dropped.
            var topPlayerIndex = topPlayerData.rank - 1;
            if (!yesterdayTopPlayers.IsInRange(topPlayerIndex))
            {
                continue;
            }
            
            YesterdayTopPlayerEntry topPlayer = yesterdayTopPlayers[topPlayerIndex];
            topPlayer.parentObj.SetActive(true);
            var playerName = topPlayerData.name;
            
            numberOfTopPlayersEntered += 1;

            // A level of -1 means no level is known, so the level badge is hidden for that entry.
            if(topPlayerData.playerLevel != -1)
            {
                topPlayer.playerLevel.text = topPlayerData.playerLevel.ToString();
                topPlayer.playerlevelParentObj.SetActive(true);
            }
            else
            {
                topPlayer.playerlevelParentObj.SetActive(false);
            }

            // Names longer than 15 characters are cut to their first 10 plus "..". An 18-character
            // name becomes 12 characters.
            if (playerName.Length > 15)
            {
                playerName = playerName.Remove(10);
                playerName += "..";
            }

            topPlayer.playerName.text = playerName;
        }

        // The panel stays visible only when at least one entry matched the league and rank checks.
        previousWinnersParentObj.SetActive(numberOfTopPlayersEntered > 0);
    }

    /// <summary>
    /// Redraws everything that depends on the selected league: prizes for ranks 1 to 3, winners,
    /// race buttons, tab states, the title, the header sprite and the locked-league notice.
    /// </summary>
    private void UpdateValues()
    {
        // Prize values.
        {
            if (firstprize != null)
            {
                var dataReward = DataSheet.DailyChallengeRewards.GetByRankAndLeague(1, DailyChallengeController.League);
                firstprize.SetHeaderPrize(dataReward);
            }

            if (secondprize != null)
            {
                var dataReward = DataSheet.DailyChallengeRewards.GetByRankAndLeague(2, DailyChallengeController.League);
                secondprize.SetHeaderPrize(dataReward);
            }
            
            if (thirdprize != null)
            {
                var dataReward = DataSheet.DailyChallengeRewards.GetByRankAndLeague(3, DailyChallengeController.League);
                thirdprize.SetHeaderPrize(dataReward);
            }
        }
        
        UpdateTop3Players();

        {
            // A limit of 0, -1 or int.MinValue turns the daily limit off. In that case only the
            // plain race button is shown, and the tries counter and diamond button are hidden.
            bool limitedEntriesEnabled = maxPerDayRaces != 0 
                && maxPerDayRaces != -1 
                && maxPerDayRaces != int.MinValue;

            raceButtonWithDiamondsParentObj.SetActive(limitedEntriesEnabled);
            raceNumberOfTriesParentObj.SetActive(limitedEntriesEnabled);
            raceButtonParentObj.SetActive(!limitedEntriesEnabled);
            
            if (limitedEntriesEnabled)
            {
                if (raceTriesAmountLeftText != null)
                {
                    raceTriesAmountLeftText.text = (maxPerDayRaces - PlayerData.NumberOfTimesDailyChallengeRacedToday).ToString();
                }

                // When the limit is on, the tries used decide which race button shows, overriding
                // the toggles above. With a limit of 3 and 1 race done, "2" is shown with the
                // normal button. After 3 races only the diamond button shows.
                var didUseAllRaceTries = PlayerData.NumberOfTimesDailyChallengeRacedToday >= maxPerDayRaces;
                raceButtonWithDiamondsParentObj.SetActive(didUseAllRaceTries);
                raceButtonParentObj.SetActive(!didUseAllRaceTries);

                if (raceDiamondText != null)
                {
                    raceDiamondText.text = raceDiamondPrice.ToString();
                }
            }
        }
        
        // Exactly one tab shows as active: the one whose league matches the controller's. Null
        // entries are skipped.
        for (int i = 0; i < leagueTabs.Count; i++)
        {
            LeagueTabObject leagueTab = leagueTabs[i];
            if (leagueTab == null)
            {
                continue;
            }
            
            leagueTab.ActiveTab.SetActive(leagueTab.League == DailyChallengeController.League);
            leagueTab.InactiveTab.SetActive(leagueTab.League != DailyChallengeController.League);
        }
        
        // This is true when the player's level meets the requirement of the selected league.
        var playerMaxLeagueIsUnlocked = DataSheet.DailyChallengeLeagues.LeagueIsUnlockedForCurrentLevel(DailyChallengeController.League);
        var selectedLeague = DailyChallengeController.League;
        var highesLeagueThatSelectedPlayerHasUnlocked = DataSheet.DailyChallengeLeagues.GetHighestUnlockedLeague();
        var selectedLeagueString = DataDailyChallengeLeaguesModel.GetLeagueString(selectedLeague);
        var localizedLeagueName = Singleton<TSLocalization>.Instance.GetTranslation(DataSheet.DailyChallengeLeagues.GetLocalizationStringForLeague(selectedLeague));
        
        if(titleText != null)
        {
            titleText.text = localizedLeagueName;
        }

        if (headerImageObject != null)
        {
            switch (selectedLeague)
            {
                case DailyChallengeLeague.Bronze:
                    headerImageObject.sprite = bronzeHeaderSprite;
                    break;
                case DailyChallengeLeague.Silver:
                    headerImageObject.sprite = silverHeaderSprite;
                    break;
                case DailyChallengeLeague.Gold:
                    headerImageObject.sprite = goldHeaderSprite;
                    break;
                case DailyChallengeLeague.Diamond:
                    headerImageObject.sprite = bronzeHeaderSprite;
                    break;
                default:
                    headerImageObject.sprite = bronzeHeaderSprite;
                    break;
            }
        }
        
        // The selected league counts as locked when the player's level is too low. It also counts
        // as locked when it is not the highest unlocked league and its name is not in the player's
        // list of leagues unlocked earlier today.
        var selectedLeagueHasNotBeenUnlockedYet = !playerMaxLeagueIsUnlocked 
                                                  || (highesLeagueThatSelectedPlayerHasUnlocked != selectedLeague 
                                                  && !PlayerData.PreviousDailyChallengeLeaguesRanksUnlockedToday.Contains(selectedLeagueString));
        
        // Shows unlock leage/leaugezoomed out container.
        if (notificationContainerObject != null)
        {
            notificationContainerObject.SetActive(selectedLeagueHasNotBeenUnlockedYet);

            // When the level is too low, the icon for the selected league is lit. Otherwise the
            // icon for the highest unlocked league is lit.
            var unlockedLeague = !playerMaxLeagueIsUnlocked ? selectedLeague : highesLeagueThatSelectedPlayerHasUnlocked;
            if (selectedLeagueHasNotBeenUnlockedYet)
            {
                for (int i = 0; i < leagueIcons.Count; i++)
                {
                    LeagueTabObject leagueTab = leagueIcons[i];
                    if (leagueTab == null || leagueTab.ActiveTab == null)
                    {
                        continue;
                    }

                    leagueTab.ActiveTab.SetActive(leagueTab.League == unlockedLeague);
                }

                // The player's level is written first. When the level is the reason for the lock,
                // it is overwritten with the required level below.
                if (playerLevelText != null)
                {
                    playerLevelText.text = PlayerData.Experience.PlayerLevel.ToString();
                }
                
                if (requiredLevelForLeagueText != null)
                {
                    requiredLevelForLeagueText.gameObject.SetActive(!playerMaxLeagueIsUnlocked);
                    if (requiredLevelForLeagueText.gameObject.activeSelf)
                    {
                        // Only reached when the level is too low. The required level fills the
                        // localized "league_requirement" format and also replaces the level number
                        // shown above.
                        var requiredLevel = DataSheet.DailyChallengeLeagues.GetLevelRequiredForLeague(DailyChallengeController.League);
                        requiredLevelForLeagueText.text = string.Format(Singleton<TSLocalization>.Instance.GetTranslation("league_requirement"), requiredLevel);
                        if (playerLevelText != null)
                        {
                            playerLevelText.text = requiredLevel.ToString();
                        }
                    }
                }

                if (leagueIsLowerText != null)
                {
                    if (playerMaxLeagueIsUnlocked)
                    {
                        // Only reached when the level is high enough, so the lock comes from a
                        // higher league being available. The message names that higher league
                        // through the "league_unlocked" format.
                        leagueIsLowerText.gameObject.SetActive(highesLeagueThatSelectedPlayerHasUnlocked != selectedLeague);
                        if (leagueIsLowerText.gameObject.activeSelf)
                        {
                            var unlockedLeageLocalizationString = DataSheet.DailyChallengeLeagues.GetLocalizationStringForLeague(highesLeagueThatSelectedPlayerHasUnlocked);
                            leagueIsLowerText.text = string.Format(Singleton<TSLocalization>.Instance.GetTranslation("league_unlocked"), Singleton<TSLocalization>.Instance.GetTranslation(unlockedLeageLocalizationString));
                        }
                    }
                }
            }
        }
        
        // The race button is shown only when the selected league is not locked.
        if (raceButtonParentObject != null)
        {
            raceButtonParentObject.SetActive(!selectedLeagueHasNotBeenUnlockedYet);
        }
    }

    private void Update()
    {
        // The loading button is toggled only when its state differs from the controller's loading
        // state, so SetActive is not called every frame.
        var isLoadingRace = DailyChallengeController.DailyChallengeState == DailyChallengeState.LoadingRace;
        if (loadingButton != null && loadingButton.gameObject.activeSelf != isLoadingRace)
        {
            loadingButton.gameObject.SetActive(isLoadingRace);
        }
        

        if(timeleftText != null)
        {
            UpdateTimerValue();
        }
    }

    /// <summary>
    /// Recomputes the countdown only after a real server time arrives and only when it changes. For
    /// a server time of 18:30:00 it shows 5:30:00, which is 19800 seconds.
    /// </summary>
    private void UpdateTimerValue()
    {
        if (timeleftText == null)
        {
            return;
        }

        if (DailyChallengeController.ServerTime == defaultDateTime)
        {
            return;
        }

        if (lastServerTime == DailyChallengeController.ServerTime)
        {
            return;
        }

        if (timeleftParentObject != null && !timeleftParentObject.activeSelf)
        {
            timeleftParentObject.SetActive(true);
        }

        lastServerTime = DailyChallengeController.ServerTime;
        
        var timeTillMidnight = dayTimeSpan - lastServerTime.TimeOfDay;
        var secondsLeftUntilTomorrow = (float)timeTillMidnight.TotalSeconds;
        
        timeleftText.text = TimeToStringUtil.SecondsToStringHHMMSS(secondsLeftUntilTomorrow);
    }
    
    /// <summary>
    /// Installs this view's back handler before starting the challenge mode. The league tab is
    /// picked only after InitializeDailyChallengeMode has run.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // The delegate is created once and reused, so the same instance is installed every time
        // the view appears.
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        DailyChallengeController.InitializeDailyChallengeMode();
        OpenMatchList();
    }

    private void OnExternalBackButtonClick()
    {
        NavigationController.PopViewController(true);
    }

    /// <summary>
    /// Clears the shared back action only if it is still this view's handler, so a handler
    /// installed by another view is left in place. The match list is hidden before the base class
    /// runs.
    /// </summary>
    public override void ViewWillDisappear(bool animated)
    {
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
        
        CloseMatchList();

        base.ViewWillDisappear(animated);
    }

    /// <summary>
    /// Returns without redrawing when SetLeague reports no change, unless a redraw is forced.
    /// UpdateValues runs right away and is also passed to ReloadData as its callback.
    /// </summary>
    private void ClickedLeagueTab(DailyChallengeLeague league, bool forceUpdateValues = false)
    {
        // Update controller.
        bool valueChanged = DailyChallengeController.SetLeague(league);
        if (!valueChanged && !forceUpdateValues)
        {
            return;
        }

        // Update the values on the screen.
        UpdateValues();
        
        dailychallengeTableviewHandler.ReloadData(UpdateValues);
    }
    
    public void OnClickedSilverLeague()
    {
        ClickedLeagueTab(DailyChallengeLeague.Silver);
    }

    public void OnClickedGoldLeague()
    {
        ClickedLeagueTab(DailyChallengeLeague.Gold);
    }

    public void OnClickedBronzeLeague()
    {
        ClickedLeagueTab(DailyChallengeLeague.Bronze);
    }
    
    /// <summary>
    /// Adds the endless track for the selected league's race before the selection view is set to
    /// daily challenge ride mode and pushed.
    /// </summary>
    public void OnClickedRaceButton()
    {
        DailyChallengeController.InsertEndlessTrackForSelectedDailyChallengeRace();
        selectionViewController.SetSelection(LevelSelectionType.DailyChallenge, SelectionViewController.SelectionType.Ride);
        NavigationController.PushViewController(selectionViewController);
    }

    /// <summary>
    /// Charges the configured diamond price through AddDiamonds with a negative amount. When that
    /// fails, the instant-buy popup is shown for the same price and the tries stay as they were.
    /// </summary>
    public void OnClickedRaceForDiamondsButton()
    {
        bool successful = PlayerData.Currencies.AddDiamonds(-raceDiamondPrice, reason: "Start Daily Challenge Race", location:"DailyChallenge");
        
        if (!successful)
        {
            if (instantBuyDiamondPopupView != null)
            {
                instantBuyDiamondPopupView.Show(raceDiamondPrice, false);
            }
            
            return;
        }

        // After paying, the tries are reset and the screen is redrawn, which switches back from
        // the diamond button to the normal race button.
        DailyChallengeController.ResetNumberOfDailyChallengeTries();
        

        UpdateValues();
    }

    /// <summary>
    /// Does nothing when no rewards popup is assigned.
    /// </summary>
    public void OnClickedPrizesInfoButton()
    {
        if (dailychallengeRewardViewController == null)
        {
            return;
        }
        
        NavigationController.PushViewController(dailychallengeRewardViewController);   
    }
}

/// <summary>
/// Pairs a league with its active and inactive tab objects. UpdateValues uses both objects for the
/// tabs, and only ActiveTab for the notice icons.
/// </summary>
[Serializable]
public class LeagueTabObject
{
    public GameObject ActiveTab;
    public GameObject InactiveTab;
    public DailyChallengeLeague League;
}
