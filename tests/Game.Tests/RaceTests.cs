/*
 * These tests drive the game frame by frame through a GameSession and check the world map,
 * campaign and endless races, the ghost, and the screens shown over a race. Each test starts a
 * session past the tutorial with the world map loaded. It then calls screen handlers directly or
 * sends HostCommands messages that stand in for triggers and button presses, and advances frames
 * with Frames or RunUntil until the expected screen sits settled on a navigation stack. Game state
 * is read through static singletons such as GameController.PlayerData, LevelManager.Instance and
 * TutorialManager, so Dispose resets the engine and the tutorial state after every test. The
 * shared helpers must be called in order: StartLevel, then RunUntilRacing, then Finish, then
 * RetryFromResults or NextToWorldMap. Tests that need leaderboards or videos also start a
 * TestServer and poll its HTTP API.
 */
using System.Linq;
using FENRIREX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// The world map and its level popup, the campaign race, the endless race and the ghost.
public class RaceTests : System.IDisposable
{
    /// What a new process would start with: no tutorial state.
    static void ClearStatics()
    {
        // TutorialState is static and outlives a session. If a leftover 1 remained,
        // StartPastTutorial's wait for state 1 would pass at once, before the new session had
        // reached the tutorial.
        TutorialManager.TutorialState = -1;
    }

    /// <summary>
    /// xUnit calls Dispose after each test on that test's own instance. Because the next test gets
    /// a reset engine and tutorial state, tests do not depend on the order in which they run.
    /// </summary>
    public void Dispose()
    {
        // The engine is reset before the statics are cleared, so any game code still running
        // during the reset sees the old tutorial state, not a half-cleared one.
        Engine.Reset();
        ClearStatics();
    }

    /// A started game past its tutorial, with the world map loaded.
    static GameSession StartPastTutorial(string dataDir = null)
    {
        // Clearing here as well as in Dispose covers a test that starts a second session itself.
        // The first campaign test does this, and Dispose has not run between its two sessions.
        ClearStatics();
        // A new player's tutorial: its first step shows, then the tutorial's end is reached.
        var game = GameSession.Start(dataDir);
        // The wait only runs when the tutorial is due. Otherwise state 1 would never come and
        // RunUntil would wait in vain.
        if (TutorialManager.ShouldPlayTutorial)
        {
            game.RunUntil(() => TutorialManager.TutorialState == 1);
        }
        // EndTutorial is called whether or not the tutorial played, so every test begins at the
        // same point past it.
        TutorialManager.Instance.EndTutorial();
        // The null check comes first because the WorldController does not exist until the map
        // scene has loaded, and IsInitialised can only be read once it does.
        game.RunUntil(() => WorldController.Instance != null && WorldController.Instance.IsInitialised);
        return game;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects. The optional name filters on the GameObject
    /// name, and when several match, the last one returned is taken. If none match, the result is
    /// null, which callers such as NextToWorldMap check inside their RunUntil conditions.
    /// </summary>
    static T Find<T>(string name = null) where T : Component
    {
        return Object.FindObjectsOfType<T>().LastOrDefault(c => name == null || c.name == name);
    }

    static PlayerData Player
    {
        // This is read on every access, so after a session restarts it returns the new session's
        // PlayerData rather than a stale one.
        get { return GameController.PlayerData; }
    }

    static TSNavigationController RaceNavigation
    {
        // This is the race HUD's navigation stack. It can only be read while a race scene has a
        // LevelManager, so only the race helpers use it.
        get { return LevelManager.Instance.gameHUDViewController.NavigationController; }
    }

    /// The reward screens come over the race on a navigation of their own.
    static TSNavigationController RewardNavigation
    {
        // It is looked up by the name "RewardGUI" on each use. Finish and the double-coins test
        // close reward and level-up screens through it while the results screen stays on the race
        // stack underneath.
        get { return Find<TSNavigationController>("RewardGUI"); }
    }

    /// A buy with too few diamonds shows the screen's own diamond offer: the limited offer while it runs,
    /// else the not-enough-diamonds popup, which a second buy shows once the limited offer is over.
    static void AssertOffersDiamonds(IAPStoreView offer, IAPInstantBuyCurrencyPopupView instantBuy, System.Action buy)
    {
        // The buy must have opened exactly one of the two views: the store offer, if it reports
        // showing, must be active in the hierarchy; otherwise the instant-buy popup must be both
        // showing and active.
        Assert.True(offer.IsShowing ? offer.gameObject.activeInHierarchy : instantBuy.IsShowing && instantBuy.gameObject.activeInHierarchy);
        // The store offer is hidden so that the next buy cannot show it on top and hide the popup
        // this helper checks.
        offer.Hide();
        // Setting the "limited_offer_diamonds" cooldown to DateTime.MinValue puts the limited
        // offer's time in the past. The second buy then falls through to the instant-buy popup.
        Player.CooldownTimes.SetCooldown("limited_offer_diamonds", System.DateTime.MinValue);
        buy();
        // titleText is read through the Get helper. The popup must be showing its
        // not-enough-diamonds variant, not another purchase prompt.
        Assert.Equal("NOT ENOUGH DIAMONDS", instantBuy.Get<UnityEngine.UI.Text>("titleText").text);
    }

    /// Falls that use up the race's lives, each game-over screen retried, up to the out-of-lives screen.
    static OutOfLivesViewController LoseAllLives(GameSession game, int lives)
    {
        // This loop does lives - 1 falls, each followed by a game-over screen and its retry. For
        // example, with 3 lives it falls twice and retries twice; the final fall below then meets
        // the out-of-lives screen.
        for (int i = lives; i > 1; i--)
        {
            // Send must report true; the fall is simulated by sending OnGameOver to the
            // LevelManager with "BelowLevel" as the cause.
            Assert.True(HostCommands.Send("LevelManager", "OnGameOver", "BelowLevel"));
            // The retry is clicked only once the navigation has finished its transition, so the
            // click lands on the settled game-over screen.
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is GameFailedViewController);
            Find<GameFailedViewController>().OnRetryButtonClick();
            // The helper waits for Playing again before the next fall, so each OnGameOver is sent
            // into a running race.
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
        }
        Assert.True(HostCommands.Send("LevelManager", "OnGameOver", "BelowLevel"));
        // The last life's fall must end on the out-of-lives screen, whose controller the caller
        // uses for its refill buttons.
        game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is OutOfLivesViewController);
        return Find<OutOfLivesViewController>();
    }

    /// What the ride screen's start does for a campaign level picked on the world map.
    static void StartLevel(int level, System.Action notEnoughTickets = null)
    {
        // The world index is derived from the level through the data sheet, so both selections
        // stay consistent for any level passed in.
        Player.selectedLevelIndex = level;
        Player.selectedWorldIndex = GameController.DataSheet.Levels.GetWorldIndexForLevelIndex(level);
        // Normal mode makes this a campaign race. The endless test calls
        // InitializeMultiplayerGameMode before the same start method instead.
        GameController.Instance.InitializeNormalGameMode();
        // The callback is invoked when the player has too few tickets; the no-tickets test checks
        // that the menu scene then stays loaded.
        GameController.Instance.StartCampaignGameFromMenu(notEnoughTickets, true);
    }

    /// The race's power-up screen comes first; its start button begins the countdown.
    static void RunUntilRacing(GameSession game)
    {
        // This waits for the race scene "GameTest", its power-up screen, and a settled race
        // navigation before any button is pressed.
        game.RunUntil(() => SceneManager.GetActiveScene().name == "GameTest" && Find<PowerupViewController>() != null
            && !RaceNavigation.IsInTransition);
        Find<PowerupViewController>().OnStartLevelButtonClicked();
        // Playing is only reached after the countdown, so callers start acting on a race that is
        // already under way.
        game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
    }

    /// Races for the given seconds and crosses the finish line; returns the results screen.
    static ResultsViewController Finish(GameSession game, int seconds)
    {
        // The frame count assumes 60 frames per second of race time. For example, 30 seconds is
        // 1800 frames, and callers then check the saved time within half a second of that.
        game.Frames(60 * seconds);
        // This simulates the player's collider entering the finish trigger.
        Assert.True(HostCommands.Send("FinishLine", "OnTriggerEnter", "PhysicalPlayer"));
        // The finish's achievement screens first.
        game.RunUntil(() =>
        {
            (RewardNavigation.TopViewController as RewardViewController)?.OnOkButtonClick();
            // On every frame any reward screen on top of the reward stack is confirmed. The loop
            // ends only when the results screen is on top of the race stack and no transition is
            // running.
            return !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is ResultsViewController;
        });
        // The cast matches the condition the loop ended on.
        return (ResultsViewController)RaceNavigation.TopViewController;
    }

    /// The results screen's retry (a ticket), once its flow lets it.
    static void RetryFromResults(GameSession game, ResultsViewController results)
    {
        // The retry is pressed only after the results screen's private didCheckLevelUp flag is
        // set; the same wait comes before Next and Rankings elsewhere.
        game.RunUntil(() => results.Get<bool>("didCheckLevelUp"));
        results.OnRetryButtonClick();
        // A retry from the results screen goes back through the power-up screen, so the race
        // restarts only with that screen's start button.
        game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is PowerupViewController);
        Find<PowerupViewController>().OnStartLevelButtonClicked();
        game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
    }

    [Fact]
    public void A_campaign_level_finished_in_time_saves_best_time_stars_xp_gold_and_a_chest()
    {
        // This first session is disposed by hand further down, not by a using block, so its data
        // directory can be reopened.
        var game = StartPastTutorial();
        // The data directory is kept so a second session can be started on the same saved data to
        // check what persists.
        string dataDir = game.DataDir;
        // These baselines are taken before the race, so ticket, gold and XP changes can be
        // measured against them.
        int tickets = Player.Currencies.currencyData.ticketAmount;
        long gold = Player.Currencies.currencyData.goldAmount;
        int xp = Player.Experience.data.experience;
        // World 2 opened early (as its unlock does) is no level finished in world 1.
        Player.LevelScores.SetLevelScore(21, 0, 3600, false);

        // Level 1 is the first level, already open after the tutorial.
        StartLevel(1);
        RunUntilRacing(game);
        // Starting a campaign race takes exactly one ticket.
        Assert.Equal(tickets - 1, (int)Player.Currencies.currencyData.ticketAmount);
        // The level's finish object must be in the loaded scene, since Finish triggers the finish
        // line by message.
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "BB:Finish");
        // A 30-second race is what earns three stars on level 1.
        var results = Finish(game, 30);

        // The saved time is checked against the frames raced: 30 seconds give a best time between
        // 29.5 and 30.5.
        float time = Player.LevelScores.GetLevelFastestTimeById(1);
        Assert.InRange(time, 29.5f, 30.5f);
        // The star count is derived from the saved time by the level data.
        Assert.Equal(3, GameController.DataSheet.Levels.GetLevelStarCountByTime(1, time));
        // The world's all-stars achievement counts the level's three stars.
        Assert.Equal(3 * 100.0 / GameController.DataSheet.Levels.GetTotalStarsForWorld(1),
            (double)Player.Achievements.GetById((int)UphillRushAchievement.UR_World1AllStars).progress, 6);
        // Completion progress is one level out of the world's levels. For example, with 20 levels
        // it would be 100 / 20 = 5.
        Assert.Equal(100.0 / GameController.DataSheet.Levels.GetLevelCountForWorld(1),
            (double)Player.Achievements.GetById((int)UphillRushAchievement.UR_World1Complete).progress, 6);
        // The check is "at least" because a level-up or other rewards reached in the same flow can
        // add more XP than the three-star reward alone.
        Assert.True(Player.Experience.data.experience >= xp + GameController.DataSheet.General.GetTotalXPRewardForStars(3, GameMode.Normal));
        Assert.True(Player.Currencies.currencyData.goldAmount >= gold + GameController.DataSheet.General.GetTotalGoldRewardForStars(3, GameMode.Normal));
        // Three stars give a gold chest in the first slot, waiting to be unlocked by a tap.
        Assert.Equal(ChestType.Gold, Player.Chests.Slot0.chestType);
        Assert.Equal(PlayerChestDataModel.SlotState.TapToUnlock, Player.Chests.Slot0.slotState);

        // Next, back on the world map: a tap on a locked level opens its popup, with the selected
        // level's best time and stars; once closed, a tap on the next level opens its ride screen.
        NextToWorldMap(game, results);
        // Level 3 is still locked after level 1, so the tap opens its popup, not a ride screen.
        Assert.True(HostCommands.Tap("Level 3"));
        game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectViewController);
        var panel = Find<LevelSelectViewController>().Get<LevelSelectViewPanel>("normalPanel");
        // The time shown is formatted by the same SecondsToStringMMSSZZ the game uses, so the
        // comparison is exact.
        Assert.Equal(TimeToStringUtil.SecondsToStringMMSSZZ(time), panel.textLevelScore.text);
        Assert.True(panel.starThreeImage.gameObject.activeSelf);
        Find<LevelSelectViewController>().OnClosebuttonClicked();
        // Closing the popup returns to the world map view, where the next tap can act.
        game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectionViewController);
        // Level 2 is open now that level 1 is finished, so its tap reaches the ride screen.
        Assert.True(HostCommands.Tap("Level 2"));
        game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is SelectionViewController);

        // Disposing the first session before the second starts leaves only the saved data to carry
        // the results across.
        game.Dispose();
        using (StartPastTutorial(dataDir))
        {
            // The best time and the chest read back from disk in the new session.
            Assert.InRange((float)Player.LevelScores.GetLevelFastestTimeById(1), 29.5f, 30.5f);
            Assert.Equal(ChestType.Gold, Player.Chests.Slot0.chestType);
        }
    }

    [Fact]
    public void The_best_time_is_kept_only_when_better_and_the_stars_follow_the_time()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            long gold = Player.Currencies.currencyData.goldAmount;
            // A 60-second race earns one star and a bronze chest on level 1.
            var results = Finish(game, 60);
            Assert.InRange((float)Player.LevelScores.GetLevelFastestTimeById(1), 59.5f, 60.5f);
            Assert.Equal(1, GameController.DataSheet.Levels.GetLevelStarCountByTime(1, Player.LevelScores.GetLevelFastestTimeById(1)));
            Assert.True(Player.Currencies.currencyData.goldAmount >= gold + GameController.DataSheet.General.GetTotalGoldRewardForStars(1, GameMode.Normal));
            Assert.Equal(ChestType.Bronze, Player.Chests.Slot0.chestType);

            // The ticket count is read again here because the results flow may have changed it;
            // the retry is measured against this value.
            int tickets = Player.Currencies.currencyData.ticketAmount;
            RetryFromResults(game, results);
            Assert.Equal(tickets - 1, (int)Player.Currencies.currencyData.ticketAmount);
            // The faster 50-second race replaces the saved best time and earns two stars.
            results = Finish(game, 50);
            Assert.InRange((float)Player.LevelScores.GetLevelFastestTimeById(1), 49.5f, 50.5f);
            Assert.Equal(2, GameController.DataSheet.Levels.GetLevelStarCountByTime(1, Player.LevelScores.GetLevelFastestTimeById(1)));
            // A better chest replaces nothing in the slots: it goes into the next free one.
            Assert.Equal(ChestType.Silver, Player.Chests.Slot1.chestType);

            RetryFromResults(game, results);
            // The slower 65-second race leaves the best time at about 50 seconds, and the third
            // chest slot stays empty after it.
            Finish(game, 65);
            Assert.InRange((float)Player.LevelScores.GetLevelFastestTimeById(1), 49.5f, 50.5f);
            Assert.Equal(PlayerChestDataModel.SlotState.Empty, Player.Chests.Slot2.slotState);
        }
    }

    [Fact]
    public void A_race_without_tickets_takes_the_not_enough_tickets_path()
    {
        using (var game = StartPastTutorial())
        {
            // The current ticket amount is added back as a negative number, leaving exactly zero
            // tickets.
            Player.Currencies.AddTickets(-(int)Player.Currencies.currencyData.ticketAmount, "test", "test");
            bool notEnough = false;
            // The callback only sets a flag, so the test can see that the not-enough-tickets path
            // was taken.
            StartLevel(1, () => notEnough = true);
            // Thirty frames give the start call time to act or to refuse.
            game.Frames(30);
            Assert.True(notEnough);
            // Without tickets no race scene loads: the menu scene stays active and the count does
            // not go below zero.
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(0, (int)Player.Currencies.currencyData.ticketAmount);
        }
    }

    [Fact]
    public void Falls_use_up_the_lives_and_out_of_lives_retries_only_for_a_ticket()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            // A second of racing passes before the lives are read, so the HUD shows the race's
            // starting lives.
            game.Frames(60);
            // The lives are held as a display string and parsed here. Every later check compares
            // strings against them.
            int lives = int.Parse(LevelManager.Instance.VisualPlayerLivesRemaining);
            Assert.True(lives >= 1);

            // A fall or a hit on the head with lives left: the game-over screen, whose retry races on.
            for (int i = lives; i > 1; i--)
            {
                // The cause alternates between falls: an even i sends "BelowLevel" and an odd i
                // sends "HitHead". For example, with 3 lives, the first fall is a hit on the head
                // and the second is a fall below the level.
                Assert.True(HostCommands.Send("LevelManager", "OnGameOver", i % 2 == 0 ? "BelowLevel" : "HitHead"));
                game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is GameFailedViewController);
                // Each game-over screen shows one life fewer than before.
                Assert.Equal((i - 1).ToString(), LevelManager.Instance.VisualPlayerLivesRemaining);
                Find<GameFailedViewController>().OnRetryButtonClick();
                game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            }

            // The last life: out of lives; without tickets its retry takes the not-enough-tickets path.
            Assert.True(HostCommands.Send("LevelManager", "OnGameOver", "BelowLevel"));
            // The final fall shows the no-lives game-over screen, with the display at zero.
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is GameOverNoLivesViewController);
            Assert.Equal("0", LevelManager.Instance.VisualPlayerLivesRemaining);
            var outOfLives = Find<GameOverNoLivesViewController>();
            // The tickets are emptied after the screen has appeared, so its retry meets zero
            // tickets.
            Player.Currencies.AddTickets(-(int)Player.Currencies.currencyData.ticketAmount, "test", "test");
            outOfLives.OnRetryButtonClick();
            game.Frames(10);
            // With no ticket the same screen stays on top and the lives stay at zero after ten
            // frames.
            Assert.Same(outOfLives, RaceNavigation.TopViewController);
            Assert.Equal("0", LevelManager.Instance.VisualPlayerLivesRemaining);

            // With a ticket it starts over with full lives.
            Player.Currencies.AddTickets(1, "test", "test");
            outOfLives.OnRetryButtonClick();
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is PowerupViewController);
            // The retry spends that ticket and restores the starting lives, then returns to the
            // power-up screen.
            Assert.Equal(0, (int)Player.Currencies.currencyData.ticketAmount);
            Assert.Equal(lives.ToString(), LevelManager.Instance.VisualPlayerLivesRemaining);
        }
    }

    static TSNavigationController MenuNavigation
    {
        // "GUI" is the main menu's navigation stack, on which the world map and its popups are
        // pushed.
        get { return Find<TSNavigationController>("GUI"); }
    }

    /// Next on the results: the menu stands aside for its promo pack preview first; once the player
    /// closes it, the world map is on top and shown.
    static void NextToWorldMap(GameSession game, ResultsViewController results, bool chest = false)
    {
        // The same didCheckLevelUp wait as for retry, so Next is pressed only once the results
        // flow allows it.
        game.RunUntil(() => results.Get<bool>("didCheckLevelUp"));
        results.OnNextButtonClick();
        // When chest is true, the caller expects a race chest screen between the results and the
        // menu. Its Continue is pressed before the menu is awaited.
        if (chest)
        {
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is ChestResultViewController);
            Find<ChestResultViewController>().OnContinueClick();
        }
        // The popup is found by name on every frame until it exists and reports showing.
        game.RunUntil(() => Find<IAPPackView>("PackPopupPackView") != null && Find<IAPPackView>("PackPopupPackView").IsShowing);
        // The popup is closed by sending OnCloseRequest with no argument, as its close control
        // would.
        Assert.True(HostCommands.Send("PackPopupPackView", "OnCloseRequest", null));
        // Both the settled world map view and the game's own world-map flag are required before
        // the map is treated as ready.
        game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectionViewController
            && GameController.Instance.IsShowingWorldMap);
        // Another second of frames passes before the caller taps map nodes.
        game.Frames(60);
    }

    [Fact]
    public void The_world_map_shows_locks_and_stars_unlocks_a_level_early_by_video_or_diamonds_and_opens_the_ride_screen()
    {
        // The server backs the leaderboard used further down; it is disposed after the game
        // session.
        using (var server = TestServer.Start())
        using (var game = StartPastTutorial())
        {
            var first = Find<WorldLevelNode>("Level 1");
            var third = Find<WorldLevelNode>("Level 3");
            // On a fresh map after the tutorial, level 1 is open and level 3 is locked.
            Assert.False(first.Locked);
            Assert.True(third.Locked);
            // A level that has never been finished shows -1 stars.
            Assert.Equal(-1, first.Get<WorldLevelNodeStars>("StarsObject").Stars);

            ((MainMenuViewController)MenuNavigation.rootViewController).OnPlayButtonClick();
            // The tutorial's achievement reward shows over it first; its OK closes it.
            game.RunUntil(() =>
            {
                var reward = MenuNavigation.TopViewController as RewardViewController;
                // The reward is confirmed only outside a transition, so the click reaches a
                // settled screen.
                if (reward != null && !MenuNavigation.IsInTransition)
                {
                    reward.OnOkButtonClick();
                }
                return !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectionViewController;
            });
            game.Frames(60);

            // Signed in, with a time on the selected level's leaderboard.
            Player.SetLoginToken("map-player");
            // A 42-second time is submitted for the selected level; the callback ignores the
            // answer.
            LeaderboardController.Instance.SubmitScore(Player.selectedLevelIndex, 42f, _ => { });
            // The server is polled once per frame, with a 2 ms sleep each time to give the request
            // time. The second argument limits the wait.
            game.RunUntil(() => { System.Threading.Thread.Sleep(2); return ServerBestTime(server, Player.selectedLevelIndex) != null; }, 2000);

            // A locked level: the early-unlock popup, over the selected level's top 5; its video unlocks that level alone.
            Assert.True(HostCommands.Tap("Level 3"));
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectViewController);
            // This is the first entry of the popup panel's ranking group.
            var top = Find<LevelSelectViewController>().Get<LevelSelectViewPanel>("normalPanel").rankingGroup.ranksInGroup[0];
            // "00:42.00" is the 42 seconds submitted above, in the display format.
            game.RunUntil(() => { System.Threading.Thread.Sleep(2); return top.Get<UnityEngine.UI.Text>("scoreText").text == "00:42.00"; }, 2000);
            // The video unlock opens level 3 only; level 4 stays locked.
            Find<EarlyUnlockNextLevelViewPanel>().OnUnlockLevelButtonClicked();
            game.RunUntil(() => !third.Locked);
            Assert.True(Player.WorldmapUnlocks.GetIsUnlocked(3));
            Assert.True(Find<WorldLevelNode>("Level 4").Locked);
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectionViewController);

            // Without a video the popup asks diamonds: too few show its diamond offer over it, enough unlock the level.
            game.Frames(60);
            Assert.True(HostCommands.Tap("Level 4"));
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectViewController);
            var early = Find<EarlyUnlockNextLevelViewPanel>();
            // The popup is set to its no-video state for level 4, so it offers only the diamond
            // unlock.
            Find<LevelSelectViewController>().SetValuesEarlyUnlockScreen(false, 4, null);
            // The diamonds are emptied so that the first diamond unlock fails.
            Player.Currencies.AddDiamonds(-(int)Player.Currencies.currencyData.diamondAmount, "test", "test");
            early.OnUnlockLevelWithDiamondsButtonClicked();
            // Two frames let the diamond offer come up before it is checked.
            game.Frames(2);
            AssertOffersDiamonds(early.Get<IAPStoreView>("storeIAPPopupView"), early.Get<IAPInstantBuyCurrencyPopupView>("instantBuyCurrencyView"), early.OnUnlockLevelWithDiamondsButtonClicked);
            // Exactly the unlock cost is added, so a successful unlock leaves zero diamonds.
            Player.Currencies.AddDiamonds(GameController.DataSheet.Settings.GetInt("level_unlock_diamond_cost"), "test", "test");
            early.OnUnlockLevelWithDiamondsButtonClicked();
            game.RunUntil(() => !Find<WorldLevelNode>("Level 4").Locked);
            Assert.Equal(0, (int)Player.Currencies.currencyData.diamondAmount);
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectionViewController);

            // An open level: the ride screen for that level.
            game.Frames(60);
            // A tap on open level 1 selects it and opens its ride screen.
            Assert.True(HostCommands.Tap("Level 1"));
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is SelectionViewController);
            Assert.Equal(1, (int)Player.selectedLevelIndex);

            // A locked level's popup: its Start goes on to the ride screen too.
            MenuNavigation.PopViewController(false);
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectionViewController);
            game.Frames(60);
            // Level 5 is still locked, so its popup opens again, and its Start button goes on to
            // the ride screen.
            Assert.True(HostCommands.Tap("Level 5"));
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is LevelSelectViewController);
            Find<LevelSelectViewController>().OnStartLevelButtonClicked();
            game.RunUntil(() => !MenuNavigation.IsInTransition && MenuNavigation.TopViewController is SelectionViewController);
            // The log must show neither exceptions nor coroutines that failed to start anywhere in
            // this flow.
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception") || l.Contains("Coroutine couldn't be started"));
        }
    }

    [Fact]
    public void An_endless_race_draws_its_tracks_from_the_pool_and_ends_with_its_results_at_the_time_limit()
    {
        using (var game = StartPastTutorial())
        {
            int tickets = Player.Currencies.currencyData.ticketAmount;
            // Multiplayer mode through the same start method gives the endless race, loaded as
            // "GameEndless".
            GameController.Instance.InitializeMultiplayerGameMode();
            GameController.Instance.StartCampaignGameFromMenu(null, true);
            // The endless scene gets up to 6000 frames to load and reach Playing.
            game.RunUntil(() => SceneManager.GetActiveScene().name == "GameEndless" && LevelManager.Instance != null
                && LevelManager.Instance.GameState == GameState.Playing, 6000);
            // The ticket cost of an endless race comes from the data sheet's "multiplayer_level"
            // entry, not the campaign's single ticket.
            Assert.Equal(tickets - GameController.DataSheet.General.GetTicketCostByIdentifier("multiplayer_level"), (int)Player.Currencies.currencyData.ticketAmount);
            // Resources.Load returns null for a missing asset, so a level without its own track
            // pool falls back to level 0's pool.
            var pool = Resources.Load<SOEndlessLevelTracks>("Track Data/Endless/Endless_Level_" + (int)Player.selectedLevelIndex)
                ?? Resources.Load<SOEndlessLevelTracks>("Track Data/Endless/Endless_Level_0");
            // All pools are flattened into one list of track names.
            var pooled = pool.pools.SelectMany(p => p.tracks).ToList();
            Assert.NotEmpty(LevelManager.Instance.TrackNames);
            // Every track the race drew must come from that list, and there must be at least one.
            Assert.All(LevelManager.Instance.TrackNames, track => Assert.Contains(track, pooled));

            // Two seconds before the time limit the race must still be running.
            game.Frames(60 * (LevelManager.Instance.MaxSecondsForMultiplayer - 2));
            Assert.Equal(GameState.Playing, LevelManager.Instance.GameState);
            // The results must follow within 600 more frames, about ten seconds at 60 per second.
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is ResultsViewController, 600);
            // The results view on top is the multiplayer variant, checked by its object name.
            Assert.Equal("ResultsMultiplayerViewController", RaceNavigation.TopViewController.name);
        }
    }

    [Fact]
    public void A_campaign_level_plays_its_recorded_ghost_beside_the_player()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            var ghost = LevelManager.Instance.GhostPlayer;
            Assert.NotNull(ghost);
            // The ghost must be fully set up with its character and ride as soon as the race is
            // playing.
            Assert.True(ghost.IsFullyInitialized);
            Assert.NotNull(ghost.CharInstance);
            Assert.NotNull(ghost.RideInstance);
            // The starting position is kept to measure the ghost's movement against it.
            Vector3 start = ghost.transform.position;

            // The shipped recording (made by the game's recorder) climbs to the right as time runs.
            game.Frames(60 * 10);
            float at10 = ghost.transform.position.x;
            // After ten seconds the ghost must be more than 5 units to the right of its start.
            Assert.True(at10 > start.x + 5f, "ghost at " + at10);
            game.Frames(60 * 10);
            Assert.True(ghost.transform.position.x > at10 + 5f);
            // After twenty seconds it is further right and higher than at the start.
            Assert.True(ghost.transform.position.y > start.y);

            // At the end of its recording the ghost can be touched; touched, it plays its death.
            var trigger = ghost.GetComponentInChildren<GhostPlayerTrigger>();
            // The trigger's collider turns on at the end of the recording; the test allows up to
            // 9000 frames for it.
            game.RunUntil(() => trigger.GetColliderState(), 9000);
            // This simulates the player touching the ghost's trigger.
            Assert.True(HostCommands.Send("GhostPlayerTrigger", "OnTriggerEnter", "PhysicalPlayer"));
            game.Frames(60);
            // A minute of frames later, the collider is off again.
            Assert.False(trigger.GetColliderState());
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception"));
        }
    }

    static PausedViewController Pause(GameSession game)
    {
        // The HUD's menu button, pressed for a frame.
        Assert.True(HostCommands.Send("GameHUDViewController", "OnButtonMenuPress", "true"));
        game.Frames(1);
        Assert.True(HostCommands.Send("GameHUDViewController", "OnButtonMenuPress", "false"));
        game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is PausedViewController);
        // Pausing moves the game state to Paused as well as showing the pause screen.
        Assert.Equal(GameState.Paused, LevelManager.Instance.GameState);
        return (PausedViewController)RaceNavigation.TopViewController;
    }

    [Fact]
    public void Pause_continues_the_race_retries_for_a_ticket_or_returns_to_the_world_map()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            // Two seconds of racing give a game time that can be compared after the pause.
            game.Frames(120);
            float time = LevelManager.Instance.GameTime;

            Pause(game).OnContinueButtonClick();
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            // Continue resumes the race with its game time within 0.1 seconds of before.
            Assert.InRange(LevelManager.Instance.GameTime, time - 0.1f, time + 0.1f);

            int tickets = Player.Currencies.currencyData.ticketAmount;
            Pause(game).OnRetryButtonClick();
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is PowerupViewController);
            // A retry from pause costs one ticket and goes back through the power-up screen.
            Assert.Equal(tickets - 1, (int)Player.Currencies.currencyData.ticketAmount);
            Find<PowerupViewController>().OnStartLevelButtonClicked();
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            // After the retry, the game time has restarted below one second.
            Assert.True(LevelManager.Instance.GameTime < 1f);

            Pause(game).OnMenuButtonClick();
            // Menu loads the menu scene; the wait includes the scene loader finishing.
            game.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !LoadSceneLoader.IsLoading);
            // The navigate token tells the menu to open on the world map.
            Assert.Equal(NavigateToType.Worldmap, Player.navigateToToken);
        }
    }

    [Fact]
    public void A_power_up_bought_before_the_race_costs_diamonds_and_is_selected_for_it()
    {
        using (var game = StartPastTutorial())
        {
            // Twenty diamonds are added, enough for the purchases below.
            Player.Currencies.AddDiamonds(20, "test", "test");
            int diamonds = Player.Currencies.currencyData.diamondAmount;
            StartLevel(1);
            game.RunUntil(() => SceneManager.GetActiveScene().name == "GameTest" && Find<PowerupViewController>() != null
                && !RaceNavigation.IsInTransition);
            var screen = Find<PowerupViewController>();
            // Two seconds of frames let the power-up screen fill its offers before they are
            // replaced.
            game.Frames(120);
            // On offer: a turbo (for the race's button), a shield and a coin doubler (in effect from the start).
            var offers = screen.Get<System.Collections.Generic.List<DataPowerup>>("activePowerupData");
            offers.Clear();
            offers.AddRange(new[] { "PU_SuperTurbo", "PU_Shield", "PU_CoinDoubler" }.Select(type => GameController.DataSheet.Powerups.data.First(p => p.type == type)));
            // The sale banner shows on an offer the sheet puts on sale, and only there.
            var showOffer = typeof(PowerupViewController).GetMethod("UpdatePowerup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var slot = screen.Get<PowerupViewController.PowerupContainer>("powerupTwo");
            // This is the first power-up in the data sheet with a non-empty sale banner.
            var onSale = GameController.DataSheet.Powerups.data.First(p => !string.IsNullOrEmpty(p.saleBanner));
            offers[1] = onSale;
            // Redrawn for an offer on sale, the second slot shows the discount banner with that
            // offer's text.
            showOffer.Invoke(screen, new object[] { slot, 1, false });
            Assert.True(slot.objectDiscountBanner.activeSelf);
            Assert.Equal(onSale.saleBanner, slot.textDiscount.text);
            // For a shield with no sale banner, the redraw hides the discount text.
            offers[1] = GameController.DataSheet.Powerups.data.First(p => p.type == "PU_Shield" && string.IsNullOrEmpty(p.saleBanner));
            showOffer.Invoke(screen, new object[] { slot, 1, false });
            Assert.False(slot.textDiscount.gameObject.activeInHierarchy);
            var offered = offers[0];
            // A power-up the player has never owned has no record, so it counts as zero owned.
            int owned = Player.Powerups.GetById(offered.type) == null ? 0 : (int)Player.Powerups.GetById(offered.type).powerupAmount;
            screen.OnBuyDiamondsButtonClicked(0);
            // Buying the first offer takes its diamond cost, adds one to the owned count and
            // selects it for the race.
            Assert.Equal(diamonds - offered.diamondCost, (int)Player.Currencies.currencyData.diamondAmount);
            Assert.Equal(owned + 1, (int)Player.Powerups.GetById(offered.type).powerupAmount);
            Assert.Equal(offered.type, (string)Player.selectedPowerupIdentifier);
            // After the buy, the first slot's diamond buy button is hidden.
            Assert.False(screen.Get<PowerupViewController.PowerupContainer>("powerupOne").buttonBuyUsingDiamonds.gameObject.activeInHierarchy);
            // The shield and the coin doubler are bought as well; the checks after the start show
            // them in effect.
            screen.OnBuyDiamondsButtonClicked(1);
            screen.OnBuyDiamondsButtonClicked(2);

            screen.OnStartLevelButtonClicked();
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            // The selected turbo shows the HUD's power-up button.
            Assert.True(Find<GameHUDViewController>().Get<GameObject>("buttonPowerup").activeSelf);
            // The shield and the coin doubler are active from the start, and the shield bought was
            // used up by it.
            Assert.True(LevelManager.Instance.Get<bool>("shieldIsActive"));
            Assert.True(LevelManager.Instance.CoinDoublerIsActive);
            Assert.Equal(0, (int)Player.Powerups.GetById("PU_Shield").powerupAmount);

            // Too few diamonds: nothing is bought.
            Player.Currencies.AddDiamonds(-(int)Player.Currencies.currencyData.diamondAmount, "test", "test");
            Pause(game).OnRetryButtonClick();
            game.RunUntil(() => !RaceNavigation.IsInTransition && RaceNavigation.TopViewController is PowerupViewController);
            game.Frames(120);
            int ownedNow = (int)Player.Powerups.GetById(offered.type).powerupAmount;
            // screen is the object found before the first race and is used again after the retry.
            screen.OnBuyDiamondsButtonClicked(0);
            Assert.Equal(0, (int)Player.Currencies.currencyData.diamondAmount);
            // A failed buy leaves both the diamonds and the owned count unchanged.
            Assert.Equal(ownedNow, (int)Player.Powerups.GetById(offered.type).powerupAmount);
            // The screen's own popup offers diamonds.
            game.Frames(2);
            AssertOffersDiamonds(screen.Get<IAPStoreView>("storeIAPPopupView"), screen.Get<IAPInstantBuyCurrencyPopupView>("instantBuyDiamondsView"), () => screen.OnBuyDiamondsButtonClicked(0));
        }
    }

    [Fact]
    public void A_checkpoint_passed_in_a_campaign_race_is_where_the_player_starts_again()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            // This simulates the player passing the checkpoint trigger.
            Assert.True(HostCommands.Send("CheckPointTrigger", "OnTriggerEnter", "PhysicalPlayer"));
            // The checkpoint component's owner is the track piece the checkpoint belongs to.
            var piece = HostCommands.Find("CheckPointTrigger").GetComponent<CheckPoint>().owner;
            // The identifier is the track container's index, a dash and the piece's data ID. For
            // example, track 0 and piece 12 give "0-12".
            Assert.Equal(piece.trackContainer.Index + "-" + piece.Data.ID, LevelManager.Instance.currentCheckpointIdentifier);
        }
    }

    [Fact]
    public void Out_of_lives_after_a_checkpoint_refills_the_lives_for_diamonds_or_offers_diamonds()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            // The checkpoint is passed first because this test covers running out of lives after
            // one.
            Assert.True(HostCommands.Send("CheckPointTrigger", "OnTriggerEnter", "PhysicalPlayer"));
            int lives = int.Parse(LevelManager.Instance.VisualPlayerLivesRemaining);
            var outOfLives = LoseAllLives(game, lives);
            // The refill cost is read from the settings sheet so that exactly that amount can be
            // added below.
            int cost = GameController.DataSheet.Settings.GetInt("lives_refill_diamondcost");

            // Too few diamonds: nothing is taken and the lives stay spent.
            Player.Currencies.AddDiamonds(-(int)Player.Currencies.currencyData.diamondAmount, "test", "test");
            outOfLives.OnRefillByDiamondsClick();
            game.Frames(10);
            // Without diamonds the refill takes nothing and the lives stay at zero.
            Assert.Equal("0", LevelManager.Instance.VisualPlayerLivesRemaining);
            // The screen's own popup offers diamonds.
            AssertOffersDiamonds(outOfLives.Get<IAPStoreView>("storeIAPPopupView"), outOfLives.Get<IAPInstantBuyCurrencyPopupView>("instantBuyDiamondPopupView"), outOfLives.OnRefillByDiamondsClick);

            // Adding exactly the cost means a successful refill leaves zero diamonds.
            Player.Currencies.AddDiamonds(cost, "test", "test");
            outOfLives.OnRefillByDiamondsClick();
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            Assert.Equal(0, (int)Player.Currencies.currencyData.diamondAmount);
            // The refill restarts the race with the starting lives.
            Assert.Equal(lives.ToString(), LevelManager.Instance.VisualPlayerLivesRemaining);
        }
    }

    [Fact]
    public void Out_of_lives_refills_by_video_once_a_race_also_after_the_app_comes_back()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            Assert.True(HostCommands.Send("CheckPointTrigger", "OnTriggerEnter", "PhysicalPlayer"));
            int lives = int.Parse(LevelManager.Instance.VisualPlayerLivesRemaining);
            var outOfLives = LoseAllLives(game, lives);
            // The video button shows only once a video is available, so the test waits for it
            // before clicking.
            game.RunUntil(() => outOfLives.Get<GameObject>("objectVideoNormal").activeSelf);
            outOfLives.OnRefillByVideoClick();
            // Watching the video restores the starting lives and resumes the race.
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            Assert.Equal(lives.ToString(), LevelManager.Instance.VisualPlayerLivesRemaining);

            // Out of lives again: the video was used, also once the app has been away and is back.
            LoseAllLives(game, lives);
            // Losing and regaining focus simulate the app being sent away and brought back.
            Assert.True(HostCommands.Run("focus false"));
            game.Frames(2);
            Assert.True(HostCommands.Run("focus true"));
            // Three seconds of frames give the screen time to react to the focus change.
            game.Frames(180);
            // The video option stays hidden, and clicking it anyway leaves the lives at zero.
            Assert.False(outOfLives.Get<GameObject>("objectVideoNormal").activeSelf);
            outOfLives.OnRefillByVideoClick();
            game.Frames(60);
            Assert.Equal("0", LevelManager.Instance.VisualPlayerLivesRemaining);
        }
    }

    [Fact]
    public void A_coin_picked_up_in_a_campaign_race_adds_to_its_score()
    {
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            // The score is read before any pickup, as the baseline for both checks.
            long score = Find<ScoreManager>().NormalScore;
            // The ghost's body, passing through the coin, leaves it to the player.
            Assert.True(HostCommands.Send("Pickup", "OnTriggerEnter", "GhostPlayerTrigger"));
            // A pickup touched by the ghost's trigger leaves the player's score unchanged.
            Assert.Equal(score, (long)Find<ScoreManager>().NormalScore);
            Assert.True(HostCommands.Send("Pickup", "OnTriggerEnter", "PhysicalPlayer"));
            // The same pickup touched by the player raises the score.
            Assert.True(Find<ScoreManager>().NormalScore > score);
        }
    }

    [Fact]
    public void A_power_up_pressed_in_the_race_is_used_once()
    {
        using (var game = StartPastTutorial())
        {
            // One turbo is added so that the player owns at least one.
            Player.Powerups.AddPowerupCount("PU_SuperTurbo", 1, "test", "test");
            StartLevel(1);
            game.RunUntil(() => SceneManager.GetActiveScene().name == "GameTest" && Find<PowerupViewController>() != null
                && !RaceNavigation.IsInTransition);
            game.Frames(120);
            // The turbo is selected before the start button, so the race starts with it in the
            // HUD.
            Player.selectedPowerupIdentifier = "PU_SuperTurbo";
            Find<PowerupViewController>().OnStartLevelButtonClicked();
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            // The owned count is read once the race is playing, as the baseline for the press.
            int owned = Player.Powerups.GetById("PU_SuperTurbo").powerupAmount;
            Find<GameHUDViewController>().OnButtonPowerupPress(true);
            // Pressing the HUD button uses one turbo; the test waits until the count has dropped
            // by one.
            game.RunUntil(() => (int)Player.Powerups.GetById("PU_SuperTurbo").powerupAmount == owned - 1);
            Find<GameHUDViewController>().OnButtonPowerupPress(false);
            game.Frames(60);
            // Releasing the button and racing for another second use no second turbo.
            Assert.Equal(owned - 1, (int)Player.Powerups.GetById("PU_SuperTurbo").powerupAmount);
        }
    }

    [Fact]
    public void After_a_finish_double_coins_by_video_pays_the_race_gold_again_and_next_returns_to_the_world_map_with_the_next_level_open()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        using (var game = StartPastTutorial())
        {
            // Level 2 is raced because, past level 1, Next shows the race chest screen that
            // NextToWorldMap expects here.
            StartLevel(2);
            RunUntilRacing(game);
            var results = Finish(game, 30);
            // The doubling needs an available video, so the test waits for the results'
            // isAdAvailable flag as well as didCheckLevelUp.
            game.RunUntil(() => results.Get<bool>("didCheckLevelUp") && results.Get<bool>("isAdAvailable"));
            // The reward screens over the results (the level-up the race reached, then the doubled gold's) are closed in turn.
            System.Action closeRewards = () => game.RunUntil(() =>
            {
                // Reward and level-up screens are confirmed only outside a transition, each in its
                // own way.
                if (!RewardNavigation.IsInTransition)
                {
                    (RewardNavigation.TopViewController as RewardViewController)?.OnOkButtonClick();
                    (RewardNavigation.TopViewController as LevelUpViewController)?.OnContinueClick();
                }
                // Closing is done only when the reward stack is empty, settled, and the results
                // screen is back on top of the race stack.
                return !RewardNavigation.IsInTransition && RewardNavigation.NavigationStack.Count == 0 && RaceNavigation.TopViewController == results;
            });
            closeRewards();
            // The gold is read after the earlier rewards, so only the doubling is measured.
            long gold = Player.Currencies.currencyData.goldAmount;
            results.OnDoubleCoinButtonClick();
            game.Frames(10);
            // The results screen records that the double-coins reward was received.
            Assert.True(results.Get<bool>("userHasReceivedDoubleCoinsReward"));
            // The doubling pays at least the three-star gold reward again.
            Assert.True(Player.Currencies.currencyData.goldAmount >= gold + GameController.DataSheet.General.GetTotalGoldRewardForStars(3, GameMode.Normal));
            closeRewards();
            // Past level 1, Next goes on to the race chest's screen; its Continue to the world map.
            NextToWorldMap(game, results, true);
            // The chest screen counts one race.
            Assert.Equal(1, (int)Player.Chests.racesCount);
            // Finishing level 2 opens level 3 both in the save and on the map.
            Assert.True(Player.WorldmapUnlocks.GetIsUnlocked(3));
            Assert.False(Find<WorldLevelNode>("Level 3").Locked);
            // Level 2's node shows the three stars earned.
            Assert.Equal(3, Find<WorldLevelNode>("Level 2").Get<WorldLevelNodeStars>("StarsObject").Stars);
        }
    }

    /// The level's fastest time on the server's leaderboard, or null when it has none.
    static float? ServerBestTime(TestServer server, int level)
    {
        // The request names the level's leaderboard and asks for the first five places. For
        // example, level 1 asks for "campaign_level_1".
        var body = Newtonsoft.Json.JsonConvert.SerializeObject(new { leaderboardIdentifier = "campaign_level_" + level, startRange = 0, endRange = 5 });
        using (var http = new System.Net.Http.HttpClient())
        {
            // The request blocks on .Result, so the caller's RunUntil condition gets its answer
            // within the same frame.
            string answer = http.PostAsync(server.Url + "leaderboard/list", new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/json"))
                .Result.Content.ReadAsStringAsync().Result;
            // The scores are read from the content object of the JSON answer.
            var scores = Newtonsoft.Json.Linq.JObject.Parse(answer)["content"]["scores"];
            // The first entry's Score is returned; an empty list gives null, which the callers
            // keep polling past.
            return scores.HasValues ? (float)scores[0]["Score"] : (float?)null;
        }
    }

    [Fact]
    public void A_signed_in_finish_submits_the_best_time_to_the_levels_leaderboard_shown_by_the_results_rankings()
    {
        using (var server = TestServer.Start())
        using (var game = StartPastTutorial())
        {
            StartLevel(1);
            RunUntilRacing(game);
            // Signed in once racing: the start's sign-in check is over, so no sign-in reward comes in mid-race.
            Player.SetLoginToken("race-player");
            var results = Finish(game, 30);
            // best is set inside the polling lambda and read afterwards.
            float? best = null;
            game.RunUntil(() =>
            {
                System.Threading.Thread.Sleep(2);
                // The server is asked once per frame until the finish's time shows up there.
                best = ServerBestTime(server, 1);
                return best != null;
            }, 2000);
            // The server's best time must match the 30 seconds raced, within half a second.
            Assert.InRange(best.Value, 29.5f, 30.5f);

            // The results' Rankings show the level's top 5 from the server; Close returns to the results.
            game.RunUntil(() => results.Get<bool>("didCheckLevelUp") && RaceNavigation.TopViewController == results);
            results.OnRankingsButtonClick();
            // The race's screens take no input until the rankings have come in.
            Assert.True(RaceNavigation.IsInTransition);
            // The wait also covers the rankings screen's own navigation finishing its transition.
            game.RunUntil(() => RaceNavigation.TopViewController is RankingsDisplayViewController && !RaceNavigation.TopViewController.NavigationController.IsInTransition);
            Assert.False(RaceNavigation.IsInTransition);
            var rankings = (RankingsDisplayViewController)RaceNavigation.TopViewController;
            var top = rankings.Get<VisualRankingGroup>("rankingGroup").ranksInGroup[0];
            // The top rank shows the submitted best time in the game's display format.
            game.RunUntil(() => { System.Threading.Thread.Sleep(2); return top.Get<UnityEngine.UI.Text>("scoreText").text == TimeToStringUtil.SecondsToStringMMSSZZ(best.Value); }, 2000);
            rankings.OnClosebuttonClicked();
            // Closing leaves a screen other than the rankings on top, and the results screen is
            // still active below.
            game.RunUntil(() => !RaceNavigation.IsInTransition && !(RaceNavigation.TopViewController is RankingsDisplayViewController));
            Assert.True(results.gameObject.activeInHierarchy);
        }
    }
}
