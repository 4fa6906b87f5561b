/*
 * Runs the daily challenge mode against a web service: it downloads the day's race set, picks the
 * race matching the current League, keeps a locally ticking copy of the server clock, submits and
 * lists leaderboard scores, and pays out rewards for the player's previous ranks.
 * InitializeDailyChallengeMode starts the download, clock and reward coroutines. The clock detects
 * a new day of the year and resets the daily tries and unlocked ranks in PlayerData. League drives
 * both the selected race and the leaderboard identifier, so SetLeague changes which board later
 * submissions and listings use. Every request is polled once per frame until it is done, and each
 * coroutine stops early when the device is offline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using UnityEngine;
using Pribelor.Event.WebRequest.Response;

// ReSharper disable once CheckNamespace
internal class DailyChallengeController : Singleton<DailyChallengeController>
{
    /// <summary>
    /// Null until a download succeeds, and set back to null by SimulateANewDayCheat; while it is
    /// null, InitializeDailyChallengeMode starts a fresh download instead of only resetting the
    /// state.
    /// </summary>
    private DailyChallengeDownloadRaceResponse currentDailyChallengeData;
    /// <summary>
    /// Entry of the downloaded RaceData chosen by SetRaceForCurrentLeague; it keeps its old value
    /// when the list has no usable entry.
    /// </summary>
    private DailyChallengeRaceData selectedRaceData;

    /// <summary>
    /// Handle of the running TimerRoutine, kept so a newer info response can stop the old clock
    /// before starting another, which keeps ServerTime from advancing twice per second.
    /// </summary>
    Coroutine ServerTimerRoutine;

    /// <summary>
    /// Cleared and refilled on each successful info request, so it stays empty until the first one
    /// returns.
    /// </summary>
    public List<TopPlayerData> YesterdaysTopPlayerList = new List<TopPlayerData>();

    /// <summary>
    /// These wrappers look the instance up on every access instead of caching it.
    /// </summary>
    private PlayerData PlayerData
    {
        get { return DataManager.PlayerData; }
    }

    private GameController GameController
    {
        get { return Singleton<GameController>.Instance; }
    }

    private TrackManager TrackManager
    {
        get { return SingleSceneSingleton<TrackManager>.Instance; }
    }

    private LevelManager LevelManager
    {
        get { return SingleSceneSingleton<LevelManager>.Instance; }
    }

    private SocialNetworkWrapper SocialWrapper
    {
        get { return Singleton<SocialNetworkWrapper>.Instance; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public DailyChallengeState DailyChallengeState { get; private set; }

    /// <summary>
    /// Seeded from the server and then advanced one second at a time by TimerRoutine; it holds the
    /// default DateTime until the first info response.
    /// </summary>
    public DateTime ServerTime { get; private set; }

    /// <summary>
    /// Rank of the last entry passed to GiveRewardBasedOnRankAndLeague; 0 until one is rewarded.
    /// </summary>
    public int LastRank { get; private set; }

    public DailyChallengeLeague League { get; private set; }
    /// <summary>
    /// League starts at Bronze, so the first download, rank request and score submission use the
    /// Bronze race and board unless SetLeague runs earlier.
    /// </summary>
    private void Awake()
    {
        League = DailyChallengeLeague.Bronze;
    }

    /// <summary>
    /// With no race data yet, each call starts the download and the last-rank reward request again,
    /// and starts the info request only when no clock is running; once data exists it only sets the
    /// state back to NotYetStarted, replacing a CompletedRace state.
    /// </summary>
    public void InitializeDailyChallengeMode()
    {
        if (currentDailyChallengeData == null)
        {
            StartCoroutine(DownloadCurrentDailyChallengeData());
            if (ServerTimerRoutine == null)
                StartCoroutine(GetDailyChallengeInfo());
            GiveDailyChallengeRewardsIfAvailable();
        }
        else
        {
            DailyChallengeState = DailyChallengeState.NotYetStarted;
        }
    }

    public void ResetNumberOfDailyChallengeTries()
    {
        PlayerData.NumberOfTimesDailyChallengeRacedToday = 0;
        // Persists at once; OnNewDailyChallengeDay calls this after clearing the league ranks, so
        // this save also stores that cleared list.
        GameController.SavePlayerData();
    }

    private void ResetPreviousLeagueRanksUnlockedToday()
    {
        // Does not save by itself and relies on the caller saving afterwards.
        PlayerData.PreviousDailyChallengeLeaguesRanksUnlockedToday.Clear();
    }

    public void FinishedRace()
    {
        DailyChallengeState = DailyChallengeState.CompletedRace;
    }

    private void GiveDailyChallengeRewardsIfAvailable()
    {
        var userId = PlayerData.SpilUserId;

        if (SocialWrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
        {
            userId = SocialWrapper.GetIdentifierFromNetwork(TSSocialNetwork.Facebook);
        }

        StartCoroutine(GetLastRankAndGiveRewards(userId));
    }

    private IEnumerator GetDailyChallengeInfo()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }

        // GET with no body; the response carries the server's current time and yesterday's top
        // three players.
        WebRequest<DailyChallengeInfoResponse> webRequest =
            new WebRequest<DailyChallengeInfoResponse>("dailychallenge/getinformation", HttpRequestMethod.GET, null, false);

        while (!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<DailyChallengeInfoResponse> response = webRequest.GetResponse();

        if (response == null)
        {
            yield break;
        }

        if (response.content == null)
        {
            yield break;
        }

        if (ServerTimerRoutine != null)
        {
            StopCoroutine(ServerTimerRoutine);
        }

        ServerTimerRoutine = StartCoroutine(TimerRoutine(response.content.CurrentDateTimeUTCNow));

        YesterdaysTopPlayerList.Clear();
        YesterdaysTopPlayerList.AddRange(response.content.YesterdayTop3Players);
    }

    IEnumerator TimerRoutine(long utcNow)
    {
        // The long is read with DateTime.FromBinary, which decodes a value produced by ToBinary
        // (ticks plus kind), not a Unix timestamp.
        ServerTime = DateTime.FromBinary(utcNow);
        var currentUtcTime = ServerTime;

        var dayOfTheYear = currentUtcTime.DayOfYear;
        // -1 marks that no day is stored, so the first run only records the day. Example: stored
        // 45 with server day 46 resets the tries and league ranks, then stores 46; stored -1 with
        // day 46 stores 46 without a reset. Day 365 followed by day 1 at a year change also counts
        // as a new day.
        if (dayOfTheYear != PlayerData.DaynumberDailyChallenge && PlayerData.DaynumberDailyChallenge != -1)
        {
            //Day changed!
            OnNewDailyChallengeDay();
        }
        PlayerData.DaynumberDailyChallenge = dayOfTheYear;
        GameController.SavePlayerData();

        // Runs until it is stopped from GetDailyChallengeInfo; after each one-second wait it adds
        // one second to ServerTime, so the clock follows the device between server syncs.
        while (true)
        {
            yield return CoroutineUtil.WaitForSecondsRealtime(1);
            ServerTime = ServerTime.AddSeconds(1);
        }
    }

    private void OnNewDailyChallengeDay()
    {
        ResetPreviousLeagueRanksUnlockedToday();
        ResetNumberOfDailyChallengeTries();
        if (GameController.debugMessagesActive)
        {
            Debug.LogWarning("New daily challenge day!");
        }
    }

    private IEnumerator GetLastRankAndGiveRewards(string userId)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(.3f);

        // Read after the wait, so it reflects League at that point rather than at the call.
        var leaderboardIdentifier = GetLeaderboardIdentifier();

        var req = new DailyChallengeLastRankRequest
        {
            GuestUserId = PlayerData.SpilUserId,
            LeaderboardIdentifier = leaderboardIdentifier
        };

        WebRequest<DailyChallengeLastRankResponse> webRequest =
            new WebRequest<DailyChallengeLastRankResponse>("dailychallenge/getlastrank", HttpRequestMethod.POST,
                req, true);

        while (!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<DailyChallengeLastRankResponse> response = webRequest.GetResponse();

        if (response == null)
        {
            yield break;
        }

        // The server error no_last_rank_available means there is nothing to reward and ends
        // silently; any other error is logged.
        if (!string.IsNullOrEmpty(response.Error))
        {
            if (response.Error == "no_last_rank_available")
            {
                yield break;
            }


            Debug.LogErrorFormat("Unable to retrieve last score due to the following error: {0}", response.Error);
            yield break;
        }

        if (response.content == null)
        {
            yield break;
        }

        // Each non-null entry pays one reward, so LastRank ends on the rank of the last entry in
        // the list.
        for (var i = 0; i < response.content.lastRankDataList.Count; i++)
        {

            var currentData = response.content.lastRankDataList[i];
            if (currentData == null)
                continue;

            var rank = currentData.rank;
            var league = DataDailyChallengeLeaguesModel.GetLeagueEnum(currentData.league);

            GiveRewardBasedOnRankAndLeague(rank, league);
        }

    }

    /// <summary>
    /// Looks the reward up by rank and league in the data sheet's DailyChallengeRewards, records
    /// the rank in LastRank and hands the reward data to RewardManager under the DailyChallenge
    /// source.
    /// </summary>
    internal void GiveRewardBasedOnRankAndLeague(int rank, DailyChallengeLeague league)
    {
        var reward = DataSheet.DailyChallengeRewards.GetByRankAndLeague(rank, league);
        LastRank = rank;
        SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.DailyChallenge, reward.rewardData, "DailyChallenge", string.Empty);
    }

    private IEnumerator DownloadCurrentDailyChallengeData()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }

        // LoadingRace is set before the request; on a logged error or empty content the state
        // stays LoadingRace and the data stays null, so the next InitializeDailyChallengeMode
        // retries the download.
        DailyChallengeState = DailyChallengeState.LoadingRace;

        WebRequest<DailyChallengeDownloadRaceResponse> webRequest =
            new WebRequest<DailyChallengeDownloadRaceResponse>("dailychallenge/download", HttpRequestMethod.GET, null, false);

        while (!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<DailyChallengeDownloadRaceResponse> response = webRequest.GetResponse();

        if (response == null)
        {
            yield break;
        }

        if (response != null && !string.IsNullOrEmpty(response.Error))
        {
            Debug.LogError("Downloading of endless tracks for daily challenge failed due to reason : " +
                           response.content);
        }
        else
        {
            var parsedResponse = response.content;

            if (parsedResponse == null)
            {
                Debug.LogError("Unable to retrieve download data!");
            }
            else
            {
                // The data is stored before SetRaceForCurrentLeague runs, because that method
                // returns without choosing while the data is null.
                currentDailyChallengeData = parsedResponse;

                DailyChallengeState = DailyChallengeState.NotYetStarted;

                SetRaceForCurrentLeague();
            }
        }
    }

    /// <summary>
    /// Needs both a finished download and a selected race, otherwise it logs and changes nothing.
    /// It sets the world index from the race, passes the race's track strings to GameController,
    /// then hands the download's RandomId to TrackManager.InsertEndlessPoolOrder.
    /// </summary>
    public void InsertEndlessTrackForSelectedDailyChallengeRace()
    {
        if (currentDailyChallengeData == null)
        {
            Debug.LogError(
                "No daily challenge data has been found, make sure we have received daily challenge data from the server!");
            return;
        }

        if (selectedRaceData == null)
        {
            Debug.LogError("No current race has been selected, please select a race!");
            return;
        }

        var randomId = currentDailyChallengeData.RandomId;
        string[] endlessTrack = null;

        PlayerData.selectedWorldIndex = selectedRaceData.WorldNumber;

        endlessTrack = selectedRaceData.RandomizedEndlesTrack;
        GameController.SetEndlessTrackData(endlessTrack);

        TrackManager.InsertEndlessPoolOrder(randomId);
    }

    public void SubmitLeaderboardScore(float score)
    {
        StartCoroutine(SubmitScoreInternalRoutine(score));
    }

    private IEnumerator SubmitScoreInternalRoutine(float score)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }

        var leaderboardIdentifier = GetLeaderboardIdentifier();

        // The board follows the current League; the character and ride identifiers come from the
        // player's main skin selections.
        var request = new DailyChallengeLeaderboardScoreRequest
        {
            LeaderboardIdentifier = leaderboardIdentifier,
            Score = score,
            GuestUserId = PlayerData.SpilUserId,
            CharacterId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier,
            RideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier,
            PlayerLevel = PlayerData.Experience.PlayerLevel
        };

        WebRequest<BoolResponse> webRequest =
            new WebRequest<BoolResponse>("dailychallenge/submitscore", HttpRequestMethod.POST,
                request, true);

        while (!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<BoolResponse> response = webRequest.GetResponse();

        // score_is_not_higher is the reply when the score does not beat the stored one, and it is
        // only logged in debug mode; a null response or an empty error ends with no further
        // action.
        if (response != null && !string.IsNullOrEmpty(response.Error))
        {
            if (response.Error == "score_is_not_higher")
            {
                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Score is not higher! Not updating leaderboard data!");
                }
                yield break;
            }

            Debug.LogError("Submitting of leaderboard score response : " +
                           response.content);
        }
    }

    /// <summary>
    /// The callback gets null when the reply has an error or no content. It is not called at all
    /// when the device is offline or when no response object comes back.
    /// </summary>
    public void GetScores(Action<DailyChallengeScoreRanksResponse> leaderboardListResponse)
    {
        StartCoroutine(GetScoresInternal(leaderboardListResponse));
    }

    /// <summary>
    /// Clears the downloaded data and selected race so the next InitializeDailyChallengeMode
    /// downloads again, then asks the server scheduler for a new day.
    /// </summary>
    public void SimulateANewDayCheat()
    {
        currentDailyChallengeData = null;
        selectedRaceData = null;
        StartCoroutine(SimulateANewDayCheatRoutine());
    }

    IEnumerator SimulateANewDayCheatRoutine()
    {
        WebRequest<BoolResponse> webRequest =
            new WebRequest<BoolResponse>("scheduler/newday", HttpRequestMethod.GET, null, false);

        while (!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<BoolResponse> response = webRequest.GetResponse();

        if (response != null && !string.IsNullOrEmpty(response.Error))
        {
            Debug.LogError("Reset response : " + response.content);
        }

        // ServerTime itself is not moved; the stored day becomes one past the clock's day.
        // Example: clock day 100 with 100 stored gives 101, which resets tries and ranks and
        // stores 101; a second call while the clock is still on day 100 finds 101 stored and
        // resets nothing.
        var dayOfTheYear = ServerTime.DayOfYear;
        dayOfTheYear++;
        if (dayOfTheYear != PlayerData.DaynumberDailyChallenge && PlayerData.DaynumberDailyChallenge != -1)
        {
            //Day changed!
            OnNewDailyChallengeDay();
        }
        PlayerData.DaynumberDailyChallenge = dayOfTheYear;

        GameController.SavePlayerData();

    }


    private IEnumerator GetScoresInternal(Action<DailyChallengeScoreRanksResponse> leaderboardListResponse)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }

        var leaderboardIdentifier = GetLeaderboardIdentifier();

        var request = new DailyChallengeRetrieveScoresRequest();

        request.guestUserId = PlayerData.SpilUserId;

        request.leaderboardIdentifier = leaderboardIdentifier;
        // Requests rows 0 to 50 of the current league's board plus the player's own entry.
        request.startRange = 0;
        request.endRange = 50;
        request.includeSelf = true;

        WebRequest<DailyChallengeScoreRanksResponse> webRequest =
            new WebRequest<DailyChallengeScoreRanksResponse>("dailychallenge/list", HttpRequestMethod.POST,
                request, true);

        while (!webRequest.IsDone())
        {
            yield return null;
        }

        WebResponse<DailyChallengeScoreRanksResponse> response = webRequest.GetResponse();

        if (response == null)
        {
            yield break;
        }

        DailyChallengeScoreRanksResponse contentResponse = null;

        if (String.IsNullOrEmpty(response.Error) && response.content != null)
        {
            contentResponse = response.content;
        }

        if (leaderboardListResponse != null)
        {
            leaderboardListResponse(contentResponse);
        }
    }
    
    /// <summary>
    /// Returns false and does nothing when the league is unchanged. Otherwise it reselects the race
    /// from the stored download, and later leaderboard requests use the new league's board.
    /// </summary>
    public bool SetLeague(DailyChallengeLeague newLeague)
    {
        if (League == newLeague)
        {
            return false;
            
        }
        League = newLeague;
        if (GameController.debugMessagesActive)
        {
            Debug.LogFormat("Set the league to {0}", newLeague);
        }
        SetRaceForCurrentLeague();
        return true;
    }

    private void SetRaceForCurrentLeague()
    {
        // The League enum value is used directly as the RaceData index. Example: value 2 with a
        // two-entry list falls back to entry 0 and logs an error; an empty list keeps the previous
        // selectedRaceData.
        var currentLeaugeIndex = (int)League;

        if (currentDailyChallengeData == null)
        {
            return;
        }

        if (currentDailyChallengeData.RaceData.IsInRange(currentLeaugeIndex))
        {
            selectedRaceData = currentDailyChallengeData.RaceData[currentLeaugeIndex];
        }
        else if (currentDailyChallengeData.RaceData.IsInRange(0))
        {
            Debug.LogErrorFormat("No race found for index {0} , falling back to the first race!",
                currentLeaugeIndex);
            selectedRaceData = currentDailyChallengeData.RaceData[0];
        }
        else
        {
            Debug.LogError("Race data was empty! No Races found for current daily challenge!");
        }
    }

    private string GetLeaderboardIdentifier()
    {
        // Board names are DailyChallenge_ followed by the league string, so a league string X
        // gives DailyChallenge_X.
        return string.Format("DailyChallenge_{0}", DataDailyChallengeLeaguesModel.GetLeagueString(League));
    }

    public string GetCurrentLeagueString()
    {
        return DataDailyChallengeLeaguesModel.GetLeagueString(League);
    }
}
