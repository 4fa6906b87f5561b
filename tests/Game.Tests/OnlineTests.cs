// The daily challenge, Facebook connect, Google Play, save and sync, and the level leaderboard,
// from the start against the server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Reflection;
using FENRIREX;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Object = UnityEngine.Object;

public class OnlineTests : IDisposable
{
    public void Dispose()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", null);
        GameController.debugMessagesActive = false;
    }

    /// <summary>
    /// One client is shared by every call in every test, not created per request.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    /// What the server answers on a path, as the game's server stand-in replies (error, content).
    static JObject Call(TestServer server, string path, object body = null)
    {
        // A body means a POST with that body serialized as JSON; no body means a GET. The path is
        // appended to the server's Url as given, so callers pass paths such as "login" or
        // "playerdata?LoginToken=...".
        var task = body == null
            ? http.GetAsync(server.Url + path)
            : http.PostAsync(server.Url + path, new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        // Both .Result calls block the test thread until the server has answered, and no game
        // frames pass meanwhile. Callers read the parsed object through its "error" and "content"
        // keys.
        return JObject.Parse(task.Result.Content.ReadAsStringAsync().Result);
    }

    /// The player's score on today's bronze daily challenge board of the server; null if none.
    static float? ServerDailyScore(TestServer server)
    {
        // includeSelf asks for the player's own entry, which the answer holds under
        // content.ownScore. Player.SpilUserId is the game's current player, so after a restart
        // this is the new session's user.
        var own = Call(server, "dailychallenge/list", new { GuestUserId = Player.SpilUserId, leaderboardIdentifier = "DailyChallenge_Bronze", includeSelf = true })["content"]["ownScore"];
        // A missing key and a JSON null both count as no score. Otherwise the entry's
        // DistanceScore is read as a float, so 900 becomes 900f.
        return own == null || own.Type == JTokenType.Null ? (float?)null : (float)own["DistanceScore"];
    }

    /// <summary>
    /// Reached through a private field of the main menu, so tests call its button handlers
    /// directly, whether or not the settings screen is on top.
    /// </summary>
    static SettingsViewController Settings()
    {
        return MainMenu().Get<SettingsViewController>("settingsViewController");
    }

    /// <summary>
    /// Read anew on each use, so it always gives the data of the session running at that moment.
    /// </summary>
    static PlayerData Player
    {
        get { return GameController.PlayerData; }
    }

    /// Frames until the condition holds, at most 5000, each given a little real time: the server is
    /// another process, and frames alone pass faster than it answers.
    static void Until(GameSession game, Func<bool> condition)
    {
        // The sleep comes before each check, so every frame gives the other process about 2 ms to
        // answer. With the limit of 5000 that is at least 10 seconds of real time.
        game.RunUntil(() =>
        {
            System.Threading.Thread.Sleep(2);
            return condition();
        }, 5000);
    }

    /// A start as GameSession's, with the static state a new process would start with: no tutorial
    /// state and a social platform nobody signed in to.
    static GameSession Start(string dataDir = null)
    {
        // Set before GameSession.Start so that the game's start reads these values and not what an
        // earlier test in the same process left behind.
        TutorialManager.TutorialState = -1;
        // A new Local platform carries none of the sign-in, achievement progress or scores of
        // earlier tests. The Google Play test reads progress back from this instance.
        Social.Active = new Local();
        return GameSession.Start(dataDir);
    }

    /// A player past the tutorial: it is ended as its last step does, once its first step is up.
    static void EndTutorial(GameSession game)
    {
        // The 60 frames give the tutorial's first step time to come up before it is ended.
        game.Frames(60);
        Singleton<TutorialManager>.Instance.EndTutorial();
    }

    static MainMenuViewController MainMenu()
    {
        // Several navigation controllers can exist at once; the first whose root is a main menu
        // controller is taken. First throws when there is none, so this is only called while the
        // main menu scene is loaded.
        return Object.FindObjectsOfType<TSNavigationController>().Select(n => n.rootViewController).OfType<MainMenuViewController>().First();
    }

    static MonoBehaviour DailyChallenge()
    {
        // When HostCommands.Find returns null, the ?. passes null on. OpenDailyChallenge treats
        // that as the controller not existing yet.
        var controller = HostCommands.Find("DailyChallengeController");
        // The component is matched by its type's name and returned as a plain MonoBehaviour, so
        // its properties are read through Property.
        return controller?.GetComponents<MonoBehaviour>().First(c => c.GetType().Name == "DailyChallengeController");
    }

    static T Property<T>(object target, string name)
    {
        // NonPublic lets this read private properties too. A wrong name makes GetProperty return
        // null, and the GetValue call then throws. Enum-typed properties are read as object and
        // compared through ToString, as in "LoadingRace".
        return (T)target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    static IList DailyChallengeRows()
    {
        // Two private fields lead to the list's handler. Its cellData holds the rows the list
        // shows, returned untyped; callers cast the rows to DailyChallengeCellData.
        var handler = MainMenu().Get<DailyChallengeViewController>("dailyChallengeViewController").Get<DailyChallengeTableViewHandler>("dailychallengeTableviewHandler");
        return handler.Get<IList>("cellData");
    }

    [Fact]
    public void Facebook_connect_signs_in_on_the_server_rewards_the_first_connect_and_uploads_the_player_data()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "fb-first-connect");
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            // Read before connecting, so the +20 checked below is what the connect added.
            int diamonds = Player.Currencies.currencyData.diamondAmount;
            MainMenu().OnSettingsButtonClick();
            // The 30 frames let the settings screen open before its Facebook button is pressed.
            game.Frames(30);
            Settings().OnConnectWithFacebookButtonClick();
            // First wait for the sign-in. Then keep polling the server until it holds player data
            // for the new token, which means the upload has arrived.
            Until(game, () => SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
            // The first sign-in finds no player data online and uploads the local one.
            Until(game, () => Call(server, "playerdata?LoginToken=" + Player.LoginToken)["error"] == null);

            // Tokens issued by the server's login start with LT_, so this shows the token came
            // from the server.
            Assert.StartsWith("LT_", Player.LoginToken);
            Assert.Equal(diamonds + 20, (int)Player.Currencies.currencyData.diamondAmount);
            var stored = Call(server, "playerdata?LoginToken=" + Player.LoginToken);
            // The stored data is a JSON string. Finding the token inside it shows the upload
            // happened after sign-in had set the token.
            Assert.Contains(Player.LoginToken, (string)stored["content"]["data"]);
            var wrapper = SocialNetworkWrapper.Instance;
            Assert.Equal("fb-first-connect", wrapper.GetIdentifierFromNetwork(TSSocialNetwork.Facebook));
            Assert.Equal("Local U.", wrapper.GetNameFromNetwork(TSSocialNetwork.Facebook));
            Assert.NotNull(wrapper.GetProfilePictureFromNetwork(TSSocialNetwork.Facebook));
        }
    }

    [Fact]
    public void Player_data_saved_online_comes_back_merged_after_a_sign_in_keeping_the_better_values()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "fb-sync");
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            EndTutorial(game);
            // What another device of the same Facebook user saved online: more XP, a slower level 1.
            var other = JsonUtility.FromJson<PlayerData>(JsonUtility.ToJson(Player));
            other.Experience.data.experience = 5000;
            other.LevelScores.SetLevelScore(1, 100, 40f, false);
            string token = (string)Call(server, "login", new { access_token = "standin-fb-token-fb-sync" })["content"]["LoginToken"];
            // The changed copy is stored as that account's online data before the game connects.
            Call(server, "playerdata/", new { LoginToken = token, json = JsonUtility.ToJson(other) });
            // Locally level 1 takes 30 s against the 40 s online, while online has the higher XP.
            // A merge that keeps each better value should therefore give 30 s and 5000 XP.
            Player.LevelScores.SetLevelScore(1, 200, 30f, false);

            Settings().OnConnectWithFacebookButtonClick();
            Func<PlayerData> online = () => JsonUtility.FromJson<PlayerData>((string)Call(server, "playerdata?LoginToken=" + token)["content"]["data"]);
            // The online copy only shows 30 s once the game has uploaded its merged data, so this
            // wait covers the download, the merge and the upload.
            Until(game, () => online().LevelScores.GetLevelFastestTimeById(1) == 30f);

            Assert.Equal(token, Player.LoginToken);
            Assert.Equal(5000, (int)Player.Experience.data.experience);
            Assert.Equal(30f, (float)Player.LevelScores.GetLevelFastestTimeById(1));
            // The data file under the session's data folder also holds the merged XP, so the merge
            // was saved locally as well.
            var saved = JsonUtility.FromJson<PlayerData>(System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "Player", "PlayerData.txt")));
            Assert.Equal(5000, (int)saved.Experience.data.experience);
            Assert.Equal(5000, (int)online().Experience.data.experience);
        }
    }

    [Fact]
    public void Google_Play_signs_in_from_the_menu_and_keeps_achievements_and_leaderboard_scores()
    {
        using (var game = Start())
        {
            // No server is started: sign-in goes through the Local platform set in Start, and 10
            // frames are enough for it to report an authenticated user.
            MainMenu().OnSocialButtonClick();
            game.Frames(10);
            Assert.True(Social.localUser.authenticated);
            Assert.True(Player.didAttemptAuthentication);

            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_DIY, 100);
            game.Frames(10);
            // The achievement's id is mapped to the platform's identifier through the data sheet,
            // and that identifier is the key for reading its progress.
            string achievement = GameController.DataSheet.Achievements.GetSocialIdentifierById((int)UphillRushAchievement.UR_DIY);
            Assert.Equal(100.0, ((Local)Social.Active).GetProgress(achievement));
            Assert.True(Player.Achievements.DidCompleteAchievement((int)UphillRushAchievement.UR_DIY));

            bool? submitted = null;
            List<ScoreRankResponse> scores = null;
            // Submit and retrieve run one after another, each waiting for its callback, so the
            // retrieved list already holds the submitted 4321 for leaderboard 0.
            SocialLeaderboards.Instance.SubmitScore(0, 4321, ok => submitted = ok);
            Until(game, () => submitted != null);
            SocialLeaderboards.Instance.RetrieveScores(0, list => scores = list);
            Until(game, () => scores != null);
            Assert.True(submitted);
            Assert.Contains(scores, score => score.Score == 4321 && score.IsUser);
        }
    }

    /// Opens the daily challenge screen from the main menu, closing it first if it is open, and
    /// reads the player's score in its list.
    static float DailyChallengeScoreShown(GameSession game)
    {
        var navigation = MainMenu().NavigationController;
        // An open daily challenge screen is closed first, so that the button below opens it again
        // and it reloads its list. The next-day check relies on this to ask for yesterday's rank.
        if (navigation.TopViewController is DailyChallengeViewController)
        {
            navigation.PopViewController(true);
            Until(game, () => !navigation.IsInTransition);
        }
        MainMenu().OnDailyChallengeModeButtonClick();
        // Rows arrive from the server after the screen opens, so this waits for the player's own
        // row to appear.
        Until(game, () => DailyChallengeRows().Cast<DailyChallengeCellData>().Any(row => row.IsUser));
        // Single also checks that exactly one row is marked as the player's.
        return DailyChallengeRows().Cast<DailyChallengeCellData>().Single(row => row.IsUser).Score;
    }

    [Fact]
    public void Daily_challenge_keeps_the_higher_score_and_rewards_yesterdays_rank_on_the_next_day()
    {
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            OpenDailyChallenge(game);
            var controller = DailyChallenge();
            // The frames let the screen's request for yesterday's rank complete before LastRank is
            // read.
            game.Frames(60);
            // No race yesterday: the server answers no_last_rank_available and nothing is given.
            Assert.Equal(0, Property<int>(controller, "LastRank"));
            Assert.DoesNotContain(game.Log, l => l.Contains("Unable to retrieve last score"));

            // Send calls SubmitLeaderboardScore on the named object with the string argument, as
            // the race's end would.
            HostCommands.Send("DailyChallengeController", "SubmitLeaderboardScore", "900");
            // Polling the server rather than the game shows that 900 reached the day's board.
            Until(game, () => ServerDailyScore(server) == 900f);
            // The debug flag makes the game log the "Score is not higher!" answer, which is the
            // only sign waited on here. It is turned off again right after.
            GameController.debugMessagesActive = true;
            HostCommands.Send("DailyChallengeController", "SubmitLeaderboardScore", "500");
            Until(game, () => game.Log.Any(l => l.Contains("Score is not higher!")));
            GameController.debugMessagesActive = false;
            // score_is_not_higher: the lower score is dropped without an error.
            Assert.Equal(900f, DailyChallengeScoreShown(game));
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Error: Submitting of leaderboard score"));

            // Setting two races today makes the reset to zero below a visible sign that the new
            // day was taken.
            Player.NumberOfTimesDailyChallengeRacedToday = 2;
            int experience = Player.Experience.data.experience;
            HostCommands.Send("DailyChallengeController", "SimulateANewDayCheat", null);
            Until(game, () => Player.NumberOfTimesDailyChallengeRacedToday == 0);
            // The screen opened again on the new day asks for yesterday's rank.
            DailyChallengeScoreShown(game);
            // LastRank is read from the controller, which fills it after the reopened screen's
            // request for yesterday's rank.
            Until(game, () => Property<int>(controller, "LastRank") == 1);
            // Rank 1 of the bronze league: 200 XP among its prizes.
            Assert.Equal(experience + 200, (int)Player.Experience.data.experience);
        }
    }

    [Fact]
    public void With_the_server_stopped_sign_in_daily_challenge_and_save_take_the_offline_path()
    {
        // A server is started only to learn a URL and is disposed at once, so the game is pointed
        // at an address where nothing answers.
        string url;
        using (var server = TestServer.Start())
        {
            url = server.Url;
        }
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        try
        {
            using (var game = Start())
            {
                int diamonds = Player.Currencies.currencyData.diamondAmount;
                Settings().OnConnectWithFacebookButtonClick();
                // The wait is for the sign-in attempt to end, not to succeed. The checks after it
                // show that no token was set and no diamonds were given.
                Until(game, () => !SocialNetworkWrapper.Instance.IsLoggingInToNetwork(TSSocialNetwork.Facebook));
                Assert.False(SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
                Assert.True(string.IsNullOrEmpty(Player.LoginToken));
                Assert.Equal(diamonds, (int)Player.Currencies.currencyData.diamondAmount);

                MainMenu().OnDailyChallengeModeButtonClick();
                Until(game, () => game.Log.Any(l => l.Contains("Downloading of endless tracks for daily challenge failed")));
                // With the track download failed, the controller stays in LoadingRace and no race
                // can start.
                Assert.Equal("LoadingRace", Property<object>(DailyChallenge(), "DailyChallengeState").ToString());
                var table = Object.FindObjectOfType<DailyChallengeTableViewHandler>();
                // The wait lets the list's loading overlay hide before the list is found empty.
                Until(game, () => !table.Get<GameObject>("blackOverlayObject").activeSelf);
                Assert.Empty(DailyChallengeRows());

                EndTutorial(game);
                // A token makes the save try the server. The XP value of 1234 marks what the local
                // save must contain.
                Player.SetLoginToken("LT_offline");
                Player.Experience.data.experience = 1234;
                bool? saved = null;
                Singleton<GameController>.Instance.SavePlayerData(true, ok => saved = ok);
                Until(game, () => saved != null);
                // The callback reports false because the server did not answer.
                Assert.False(saved);
                Assert.Contains(game.Log, l => l.Contains("An error occurred downloading the playerdata!"));
                var local = JsonUtility.FromJson<PlayerData>(System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "Player", "PlayerData.txt")));
                // The local file still holds 1234, so the local write happens even when the online
                // part fails.
                Assert.Equal(1234, (int)local.Experience.data.experience);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        }
    }

    [Fact]
    public void A_save_online_cut_by_leaving_the_app_reports_back_once_the_app_returns()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "fb-focus");
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            EndTutorial(game);
            Settings().OnConnectWithFacebookButtonClick();
            // Waiting for the connect's merged upload means the save below is a request of its
            // own, not part of the connect.
            Until(game, () => game.Log.Any(l => l.Contains("upload merged playerdata result")));

            // The player leaves the app while the save waits for the server, and comes back.
            bool? saved = null;
            Singleton<GameController>.Instance.SavePlayerData(true, ok => saved = ok);
            // The focus commands act as leaving and returning to the app while the save's request
            // is under way. Each returns true when the command ran.
            Assert.True(HostCommands.Run("focus false"));
            Assert.True(HostCommands.Run("focus true"));
            Until(game, () => saved != null);
            // The save's callback still comes back, reporting success, after the app returns.
            Assert.True(saved);
        }
    }

    [Fact]
    public void A_level_time_submitted_after_sign_in_shows_in_the_levels_top_5_from_the_server()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "fb-level");
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            // Two other accounts post 20 s and 40 s on level 3's board before the game signs in,
            // so the player's time lands between them.
            foreach (var other in new[] { new { Id = "fb-fast", Time = 20f }, new { Id = "fb-slow", Time = 40f } })
            {
                string token = (string)Call(server, "login", new { access_token = "standin-fb-token-" + other.Id })["content"]["LoginToken"];
                Call(server, "leaderboard", new { LoginToken = token, leaderboardIdentifier = "campaign_level_3", score = other.Time });
            }
            Settings().OnConnectWithFacebookButtonClick();
            Until(game, () => SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook));

            // What the finish of level 3 sends, then what the level popup asks for.
            string error = "pending";
            Singleton<LeaderboardController>.Instance.SubmitScore(3, 25f, e => error = e);
            Until(game, () => error != "pending");
            Assert.Null(error);
            List<ScoreRankResponse> top = null;
            Singleton<LeaderboardController>.Instance.RetrieveScores(3, 0, 5, true, list => top = list);
            Until(game, () => top != null);

            // Lower times rank first on this board, so 25 s sits between 20 and 40 and the
            // player's entry is the second one.
            Assert.Equal(new[] { 20f, 25f, 40f }, top.Take(3).Select(r => r.Score));
            Assert.True(top[1].IsUser);
            Assert.Equal(6, top.Count);
        }
    }

    [Fact]
    public void A_player_connected_to_Facebook_is_signed_in_again_at_the_next_start()
    {
        Environment.SetEnvironmentVariable("FB_STANDIN_USER_ID", "fb-relogin");
        using (var server = TestServer.Start())
        {
            string dataDir;
            string token;
            int diamonds;
            // The first session connects and is disposed. Its data folder, token and diamond count
            // are kept for the restart.
            using (var game = Start())
            {
                dataDir = game.DataDir;
                EndTutorial(game);
                Settings().OnConnectWithFacebookButtonClick();
                Until(game, () => SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
                token = Player.LoginToken;
                // Waiting until the server holds player data for the token means the second start
                // finds the data online.
                Until(game, () => Call(server, "playerdata?LoginToken=" + token)["error"] == null);
                diamonds = Player.Currencies.currencyData.diamondAmount;
            }
            // The same data folder makes this a restart of the same player, not a new one.
            using (var game = Start(dataDir))
            {
                // No button is pressed in this session: the start itself signs the player in
                // again.
                Until(game, () => SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
                // Waiting until no SocialLoginTrigger is left in the scene lets the start's
                // sign-in finish before the token is compared.
                Until(game, () => Object.FindObjectOfType<SocialLoginTrigger>() == null);
                Assert.Equal(token, Player.LoginToken);
                // The data merged with the online copy counts the diamonds once.
                bool? saved = null;
                // The save runs the merge with the online copy. The diamond count staying equal
                // shows the first connect's reward is neither given again nor added twice.
                Singleton<GameController>.Instance.SavePlayerData(true, ok => saved = ok);
                Until(game, () => saved != null);
                Assert.Equal(diamonds, (int)Player.Currencies.currencyData.diamondAmount);
            }
        }
    }

    [Fact]
    public void At_start_a_newer_data_sheet_and_campaign_levels_on_the_server_are_downloaded_and_saved()
    {
        // Both variables are read as strings by the process started for the server. They make it
        // offer data sheet version 2 and campaign version 1, and they are cleared in finally.
        Environment.SetEnvironmentVariable("GAME_SERVER_DATASHEET_VERSION", "2");
        Environment.SetEnvironmentVariable("GAME_SERVER_CAMPAIGN_VERSION", "1");
        try
        {
            using (var server = TestServer.Start())
            using (var game = Start())
            {
                // Contains on the log list needs these exact entries, so both downloads are waited
                // for in full.
                Until(game, () => game.Log.Contains("Log: online datasheet is loaded") && game.Log.Contains("Log: online campaign levels are downloaded"));
                Assert.Equal(2, (int)GameController.DataSheet.versionNumber);
                // The version file is written under the session's data folder and is trimmed
                // before it is compared.
                Assert.Equal("2", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "data", "datasheetVersion.txt")).Trim());
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.DataDir, "Campaign", "DownloadedCampaignLevels.txt")));
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_DATASHEET_VERSION", null);
            Environment.SetEnvironmentVariable("GAME_SERVER_CAMPAIGN_VERSION", null);
        }
    }

    static DailyChallengeViewController OpenDailyChallenge(GameSession game)
    {
        // The main menu's transition has to end before its button is pressed.
        Until(game, () => !MainMenu().NavigationController.IsInTransition);
        MainMenu().OnDailyChallengeModeButtonClick();
        // The screen is ready once the controller exists and is in NotYetStarted. The screen
        // itself is returned through the main menu's private field.
        Until(game, () => DailyChallenge() != null && Property<object>(DailyChallenge(), "DailyChallengeState").ToString() == "NotYetStarted");
        return MainMenu().Get<DailyChallengeViewController>("dailyChallengeViewController");
    }

    [Fact]
    public void Daily_challenge_race_for_diamonds_takes_the_price_and_gives_the_days_tries_again()
    {
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            var screen = OpenDailyChallenge(game);
            // The price comes from the data sheet, and the player is given exactly that amount, so
            // a paid race leaves zero.
            int price = GameController.DataSheet.Settings.GetInt("dailychallenge_race_diamonds");
            Player.Currencies.currencyData.diamondAmount = price;
            Player.NumberOfTimesDailyChallengeRacedToday = 3;
            screen.OnClickedRaceForDiamondsButton();
            // The three checks show the price was taken, the day's count reset to zero and the
            // normal race button shown again.
            Assert.Equal(0, (int)Player.Currencies.currencyData.diamondAmount);
            Assert.Equal(0, (int)Player.NumberOfTimesDailyChallengeRacedToday);
            Assert.True(screen.Get<GameObject>("raceButtonParentObj").activeSelf);

            // Not enough diamonds: the tries stay used up and the race button stays the diamond one.
            Player.NumberOfTimesDailyChallengeRacedToday = 3;
            // The second press comes with zero diamonds, so nothing is taken and the count stays
            // at three.
            screen.OnClickedRaceForDiamondsButton();
            Assert.Equal(3, (int)Player.NumberOfTimesDailyChallengeRacedToday);
            Assert.Equal(0, (int)Player.Currencies.currencyData.diamondAmount);
            // Two frames let the instant-buy popup show before its title is read.
            game.Frames(2);
            Assert.True(screen.Get<IAPInstantBuyCurrencyPopupView>("instantBuyDiamondPopupView").IsShowing);
            Assert.Equal("NOT ENOUGH DIAMONDS", screen.Get<IAPInstantBuyCurrencyPopupView>("instantBuyDiamondPopupView").Get<UnityEngine.UI.Text>("titleText").text);
        }
    }

    [Fact]
    public void Daily_challenge_league_tab_shows_a_locked_league_and_the_prizes_popup_opens()
    {
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            var screen = OpenDailyChallenge(game);
            game.Frames(30);
            // A new player on the default bronze tab sees no league notice.
            Assert.False(screen.Get<GameObject>("notificationContainerObject").activeSelf);

            screen.OnClickedSilverLeague();
            // The tab handler changes the controller's League, read by reflection as an enum and
            // compared by name.
            Assert.Equal("Silver", Property<object>(DailyChallenge(), "League").ToString());
            // A new player's level is below the silver league's: the screen says so and offers no race.
            Assert.True(screen.Get<GameObject>("notificationContainerObject").activeSelf);
            Assert.False(screen.Get<GameObject>("raceButtonParentObject").activeSelf);

            // Back on the bronze tab the notice and its texts are gone.
            screen.OnClickedBronzeLeague();
            // activeInHierarchy is checked, so the text must be hidden together with its parents,
            // not only on its own object.
            Assert.False(screen.Get<UnityEngine.UI.Text>("requiredLevelForLeagueText").gameObject.activeInHierarchy);
            // The bronze first prize's diamonds show over the board.
            Assert.Equal("50", screen.Get<DailyPrizeObject>("firstprize").prizeText.text);

            screen.OnClickedPrizesInfoButton();
            game.Frames(30);
            var prizes = screen.Get<DailyChallengeRewardsPopupViewController>("dailychallengeRewardViewController");
            Assert.True(prizes.gameObject.activeInHierarchy);
            // Its table goes on from the header's top 3 at rank 4.
            Assert.Equal(4, prizes.Get<DailyChallengeRewardTableViewHandler>("dailychallengerewardTableviewHandler").Get<IList>("cellData").Cast<DailyChallengeRewardCellData>().First().MinimumRank);
        }
    }

    [Fact]
    public void A_daily_challenge_race_ends_at_its_time_limit_and_its_distance_shows_in_the_leaderboard()
    {
        using (var server = TestServer.Start())
        using (var game = Start())
        {
            // Ending the tutorial starts the limited offer that is checked over the results later.
            EndTutorial(game);
            var screen = OpenDailyChallenge(game);
            var selection = screen.Get<SelectionViewController>("selectionViewController");
            screen.OnClickedRaceButton();
            Until(game, () => !screen.NavigationController.IsInTransition && screen.NavigationController.TopViewController == selection);
            // This starts the race directly on the selection's start controller rather than
            // through a button.
            selection.GetComponentInChildren<SelectionStartController>().OnStartLevelButtonClicked(false, true, true);
            Until(game, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameEndless" && LevelManager.Instance != null
                && LevelManager.Instance.GameState == GameState.Playing);
            // Starting the race counts it as the day's first try.
            Assert.Equal(1, (int)Player.NumberOfTimesDailyChallengeRacedToday);
            // The race runs on the day's track order from the server (its first places are the tracks in turn).
            var order = Call(server, "dailychallenge/download")["content"]["RandomId"].ToObject<int[]>();
            int tracks = LevelManager.Instance.TrackNames.Length;
            Assert.Equal(order.Skip(tracks), SingleSceneSingleton<TrackManager>.Instance.EndlessPool.Skip(tracks));

            // Counting 60 frames a second, this runs two seconds past the race's limit; a limit of
            // 30 would mean 60 × 32 = 1920 frames.
            game.Frames(60 * (LevelManager.Instance.MaxSecondsForMultiplayer + 2));
            Until(game, () => Property<object>(DailyChallenge(), "DailyChallengeState").ToString() == "CompletedRace");
            var navigation = LevelManager.Instance.gameHUDViewController.NavigationController;
            Until(game, () => !navigation.IsInTransition && navigation.TopViewController is ResultsViewController);
            // The results controller's object name shows that it is the daily challenge variant of
            // the results.
            Assert.Equal("ResultsDailyChallengeViewController", navigation.TopViewController.name);
            // The limited offer running since the tutorial's end shows over the results.
            Until(game, () => navigation.TopViewController.Get<IAPPackView>("iapPackPopupPanel").IsShowing);

            // The race's end sent its distance to the day's board; the results' menu button leads back.
            float distance = LevelManager.Instance.FurthestDistance;
            Until(game, () => ServerDailyScore(server) != null);
            ((ResultsViewController)navigation.TopViewController).OnMenuButtonClick();
            // The menu button leaves a navigation token so the main menu can return to the daily
            // challenge.
            Assert.Equal(NavigateToType.DailyChallenge, Player.navigateToToken);
            Until(game, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu"
                && Object.FindObjectsOfType<TSNavigationController>().Any(n => n.name == "GUI"));
            game.Frames(60);
            // The list reopened from the menu shows the race's distance as the player's score, so
            // the server kept it.
            Assert.Equal(distance, DailyChallengeScoreShown(game));
        }
    }
}
