// Daily login reward, chests, prize wheel, level up, tickets, run from the start.
using System;
using System.Linq;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class RewardTests
{
    static PlayerData Player => GameController.PlayerData;

    static ParsedDataSheet Sheet => GameController.DataSheet;

    static TSNavigationController Navigation => Object.FindObjectsOfType<TSNavigationController>().First(n => n.name == "GUI");

    static MainMenuViewController Menu => (MainMenuViewController)Navigation.rootViewController;

    static int Diamonds => (int)Player.Currencies.currencyData.diamondAmount;

    static int Gold => (int)Player.Currencies.currencyData.goldAmount;

    static int Tickets => (int)Player.Currencies.currencyData.ticketAmount;

    /// The player's gold when the first start of StartAfterTutorial ended.
    static int goldAfterTutorial;

    static T Find<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>().LastOrDefault();
    }

    /// A new player who has finished the tutorial (as the game stores it), started again.
    static GameSession StartAfterTutorial()
    {
        var first = GameSession.Start();
        Singleton<TutorialManager>.Instance.EndTutorial();
        goldAfterTutorial = Gold;
        End(first);
        string dataDir = first.DataDir;
        return GameSession.Start(dataDir);
    }

    /// The same player at the main menu, the day's login reward shown and closed.
    static GameSession StartAtMenu()
    {
        var game = StartAfterTutorial();
        game.RunUntil(() => Navigation.TopViewController is DailyBonusViewController && !Navigation.IsInTransition);
        game.RunUntil(() =>
        {
            Find<DailyBonusViewController>()?.OnContinueClick();
            return Navigation.TopViewController == Menu && !Navigation.IsInTransition;
        });
        return game;
    }

    static GameSession Restart(GameSession game)
    {
        End(game);
        return GameSession.Start(game.DataDir);
    }

    static void End(GameSession game)
    {
        game.Dispose();
    }

    static void RunUntilTop<T>(GameSession game) where T : TSViewController
    {
        game.RunUntil(() => Navigation.TopViewController is T && !Navigation.IsInTransition);
    }

    [Fact]
    public void Daily_login_grants_the_days_reward_once_a_day_and_saves_it()
    {
        var game = StartAfterTutorial();
        try
        {
            RunUntilTop<DailyBonusViewController>(game);
            Assert.Equal(1, Player.DailyLogins.DailyLoginCount);
            int dayOneGold = (int)Sheet.MonthlyLoginData.GetMonthlyLoginDataForDay(1).rewardData.goldAmount;
            Assert.True(dayOneGold > 0);
            Assert.Equal(goldAfterTutorial + dayOneGold, Gold);
            int gold = Gold;

            // A second start the same day: no reward, no screen; the first one was saved.
            game = Restart(game);
            game.Frames(120);
            Assert.Equal(1, Player.DailyLogins.DailyLoginCount);
            Assert.Equal(gold, Gold);
            Assert.False(Navigation.TopViewController is DailyBonusViewController);

            // The next day, on return to the app: the second day's reward.
            Player.CooldownTimes.SetCooldown("dailylogin", DateTime.Now.AddDays(-1));
            int dayTwoGold = (int)Sheet.MonthlyLoginData.GetMonthlyLoginDataForDay(2).rewardData.goldAmount;
            Assert.True(HostCommands.Send("MainMenuViewController", "OnApplicationFocus", "true"));
            RunUntilTop<DailyBonusViewController>(game);
            Assert.Equal(2, Player.DailyLogins.DailyLoginCount);
            Assert.Equal(gold + dayTwoGold, Gold);

            // Back a year later, in the same month: the month's count starts again with the first day's reward.
            game.RunUntil(() =>
            {
                Find<DailyBonusViewController>()?.OnContinueClick();
                return Navigation.TopViewController == Menu && !Navigation.IsInTransition;
            });
            gold = Gold;
            Player.CooldownTimes.SetCooldown("dailylogin", DateTime.Now.AddYears(-1));
            Assert.True(HostCommands.Send("MainMenuViewController", "OnApplicationFocus", "true"));
            RunUntilTop<DailyBonusViewController>(game);
            Assert.Equal(1, Player.DailyLogins.DailyLoginCount);
            Assert.Equal(gold + dayOneGold, Gold);
        }
        finally
        {
            End(game);
        }
    }

    /// The world map from the main menu's play button, with the chest slots shown.
    static LevelSelectionViewController OpenWorldMap(GameSession game)
    {
        Menu.OnPlayButtonClick();
        RunUntilTop<LevelSelectionViewController>(game);
        game.Frames(2);
        return (LevelSelectionViewController)Navigation.TopViewController;
    }

    /// The texts a chest slot shows.
    static string[] SlotTexts(int slot)
    {
        return HostCommands.Find("ChestSlot" + slot).GetComponentsInChildren<UnityEngine.UI.Text>()
            .Where(t => t.gameObject.activeInHierarchy && t.text.Length > 0).Select(t => t.text).ToArray();
    }

    [Fact]
    public void A_gold_chest_in_a_slot_is_timed_skipped_for_diamonds_and_its_ride_saved()
    {
        var game = StartAtMenu();
        try
        {
            // A chest won in a race, stored the way the game stores it.
            Player.Chests.SetSlot(0, ChestType.Gold, PlayerChestDataModel.SlotState.TapToUnlock);
            Player.Currencies.AddDiamonds(200, "test", "test", true, true);
            string ride = Sheet.Rides.GetNextLockedRideIdentifier();
            Assert.NotNull(ride);
            OpenWorldMap(game);
            // The slot shows only its state's texts: the first gold chest's hours, then the timer and its cost.
            Assert.Equal(new[] { "1 hours" }, SlotTexts(0));

            Assert.True(HostCommands.Send("ChestSlot0", "OnTapToUnlockClick", null));
            Assert.Equal(PlayerChestDataModel.SlotState.Timer, Player.Chests.GetSlot(0).slotState);
            Assert.Equal(1, Player.Chests.GetNumberOfGoldChestsOpened());
            game.Frames(2);
            Assert.Equal("6", SlotTexts(0).Last());
            Assert.DoesNotContain("1 hours", SlotTexts(0));

            // An hour's timer at 600 seconds a diamond.
            int diamonds = Diamonds;
            Assert.True(HostCommands.Send("ChestSlot0", "OnTimerClick", null));
            Assert.Equal(diamonds - 6, Diamonds);
            Assert.Equal(PlayerChestDataModel.SlotState.Empty, Player.Chests.GetSlot(0).slotState);
            Assert.NotNull(Player.RideUnlocks.GetRideById(ride));
            game.Frames(2);
            Assert.Empty(SlotTexts(0));

            RunUntilTop<ChestRewardViewController>(game);
            var chestScreen = (ChestRewardViewController)Navigation.TopViewController;
            chestScreen.OnOpenChestClick();
            game.RunUntil(() =>
            {
                chestScreen.OnContinueClick();
                return Navigation.TopViewController is LevelSelectionViewController && !Navigation.IsInTransition;
            });

            game = Restart(game);
            Assert.NotNull(Player.RideUnlocks.GetRideById(ride));
            Assert.Equal(ChestType.Unknown, Player.Chests.GetSlot(0).chestType);
        }
        finally
        {
            End(game);
        }
    }

    [Fact]
    public void A_chest_skip_without_enough_diamonds_offers_diamonds_and_one_timer_runs_at_a_time()
    {
        var game = StartAtMenu();
        try
        {
            Player.Chests.SetSlot(0, ChestType.Bronze, PlayerChestDataModel.SlotState.TapToUnlock);
            Player.Chests.SetSlot(1, ChestType.Silver, PlayerChestDataModel.SlotState.TapToUnlock);
            Player.Currencies.AddDiamonds(-Diamonds, "test", "test", true, true);
            var worldMap = OpenWorldMap(game);

            Assert.True(HostCommands.Send("ChestSlot0", "OnTapToUnlockClick", null));
            Assert.Equal(PlayerChestDataModel.SlotState.Timer, Player.Chests.GetSlot(0).slotState);
            // A second slot waits while the first one's timer runs.
            Assert.True(HostCommands.Send("ChestSlot1", "OnTapToUnlockClick", null));
            Assert.Equal(PlayerChestDataModel.SlotState.TapToUnlock, Player.Chests.GetSlot(1).slotState);

            // No diamonds: the skip opens the buy-diamonds popup and changes nothing.
            Assert.True(HostCommands.Send("ChestSlot0", "OnTimerClick", null));
            Assert.Equal(0, Diamonds);
            Assert.Equal(PlayerChestDataModel.SlotState.Timer, Player.Chests.GetSlot(0).slotState);
            game.Frames(30);
            Assert.True(worldMap.Get<IAPInstantBuyCurrencyPopupView>("buyDiamondPopupView").IsShowing
                || worldMap.Get<IAPStoreView>("storeIAPPopupView").IsShowing);
            // Once the limited diamond offer is over, the diamond popup with its own offer.
            worldMap.Get<IAPStoreView>("storeIAPPopupView").Hide();
            Player.CooldownTimes.SetCooldown("limited_offer_diamonds", DateTime.MinValue);
            Assert.True(HostCommands.Send("ChestSlot0", "OnTimerClick", null));
            Assert.Equal("NOT ENOUGH DIAMONDS", worldMap.Get<IAPInstantBuyCurrencyPopupView>("buyDiamondPopupView").Get<UnityEngine.UI.Text>("titleText").text);
        }
        finally
        {
            End(game);
        }
    }

    [Fact]
    public void The_free_timed_chest_opens_once_per_cooldown_and_its_reward_doubles_by_video()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        var game = StartAtMenu();
        try
        {
            // At the start of level 2, so that the chest's XP (doubled too) brings no level-up gold.
            Player.Experience.AddExperience(Sheet.UserLevels.data.First(l => l.level == 2).requiredXp - Player.Experience.data.experience, false);
            OpenWorldMap(game);
            int gold = Gold;
            Assert.True(HostCommands.Send("TimeChestView", "OnReadyClick", null));
            Assert.True(Player.CooldownTimes.IsOnCooldown(TimeChestView.C_TIMECHEST_COOLDOWN_KEY));
            RunUntilTop<ChestRewardViewController>(game);
            var chestScreen = (ChestRewardViewController)Navigation.TopViewController;
            int goldAfterChest = Gold;
            // The double shows only once the chest is opened.
            Assert.False(HostCommands.Tap("buttonDoubleRewards"));
            Assert.True(HostCommands.Tap("buttonChest"));
            game.Frames(300);
            // The opened chest shows the amounts it gave.
            Assert.Contains(chestScreen.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text.Length > 0 && t.text.All(char.IsDigit));
            // The doubler grants the chest's gold again (its XP too).
            Assert.Equal(goldAfterChest - gold, (int)chestScreen.Get<DataReward>("rewardDoublerDataObject").goldAmount);
            Assert.True(HostCommands.Tap("buttonDoubleRewards"));
            game.RunUntil(() => Gold != goldAfterChest || goldAfterChest == gold);
            Assert.Equal(gold + 2 * (goldAfterChest - gold), Gold);
            game.RunUntil(() =>
            {
                (Navigation.TopViewController as ChestRewardViewController)?.OnContinueClick();
                (Navigation.TopViewController as RewardViewController)?.OnOkButtonClick();
                return Navigation.TopViewController is LevelSelectionViewController && !Navigation.IsInTransition
                    && !SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing;
            });

            // On cooldown: a second tap gives nothing.
            int goldNow = Gold;
            Assert.True(HostCommands.Send("TimeChestView", "OnReadyClick", null));
            game.Frames(30);
            Assert.Equal(goldNow, Gold);
            Assert.True(Navigation.TopViewController is LevelSelectionViewController);
        }
        finally
        {
            End(game);
        }
    }

    [Fact]
    public void Experience_across_two_levels_grants_both_levels_rewards_on_the_level_up_screen()
    {
        var game = StartAtMenu();
        try
        {
            Assert.Equal(1, Player.Experience.PlayerLevel);
            int gold = Gold, diamonds = Diamonds;
            var levels = Sheet.UserLevels.data.Where(l => l.level == 2 || l.level == 3).ToList();
            // The XP a race's finish adds (LevelManager), enough for level 3.
            Player.Experience.AddExperience(levels[1].requiredXp - Player.Experience.data.experience);
            Assert.Equal(3, Player.Experience.PlayerLevel);
            Assert.Equal(gold + levels.Sum(l => (int)l.rewardData.goldAmount), Gold);
            Assert.Equal(diamonds + levels.Sum(l => (int)l.rewardData.diamondAmount), Diamonds);
            // Tickets are granted up to the level's maximum only.
            Assert.Equal(Player.Experience.PlayerMaxTickets, Tickets);
            RunUntilTop<LevelUpViewController>(game);

            game = Restart(game);
            Assert.Equal(3, Player.Experience.PlayerLevel);
            Assert.Equal(gold + levels.Sum(l => (int)l.rewardData.goldAmount), Gold);
        }
        finally
        {
            End(game);
        }
    }

    /// A flick of the wheel: the start's drag across it.
    static void Flick(PrizeWheelInteractionController wheel)
    {
        Assert.True(HostCommands.Run("drag " + wheel.name + " 100 0 0 100"));
    }

    [Fact]
    public void A_race_reaching_level_five_shows_the_level_up_over_its_results_then_spins_its_prize_wheel()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        var game = StartAtMenu();
        try
        {
            var level5 = Sheet.UserLevels.data.First(l => l.level == 5);
            Assert.Equal("PW_LevelUp", (string)level5.rewardData.otherPrizes);
            // 50 XP short of level 5: the finish's two first achievements (20 XP each) leave it short, its 3 stars (50 XP) reach it.
            Player.Experience.AddExperience(level5.requiredXp - 50 - Player.Experience.data.experience, false);
            game.Frames(2);

            // Level 1, started as the ride screen does; the achievements' screens are closed before the results.
            Player.selectedLevelIndex = 1;
            Player.selectedWorldIndex = Sheet.Levels.GetWorldIndexForLevelIndex(1);
            GameController.Instance.InitializeNormalGameMode();
            GameController.Instance.StartCampaignGameFromMenu(null, true);
            var race = default(TSNavigationController);
            game.RunUntil(() => (race = LevelManager.Instance?.gameHUDViewController?.NavigationController) != null
                && race.TopViewController is PowerupViewController && !race.IsInTransition);
            ((PowerupViewController)race.TopViewController).OnStartLevelButtonClicked();
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            var rewards = HostCommands.Find("RewardGUI").GetComponent<TSNavigationController>();
            game.Frames(60 * 30);
            Assert.True(HostCommands.Send("FinishLine", "OnTriggerEnter", "PhysicalPlayer"));
            game.RunUntil(() =>
            {
                (rewards.TopViewController as RewardViewController)?.OnOkButtonClick();
                return race.TopViewController is ResultsViewController && !race.IsInTransition;
            });
            var results = race.TopViewController;
            int gold = Gold, diamonds = Diamonds;

            game.RunUntil(() => rewards.TopViewController is LevelUpViewController && !rewards.IsInTransition);
            Assert.True(results.gameObject.activeInHierarchy);
            Assert.Equal(5, Player.Experience.PlayerLevel);
            // It shows the level's rewards.
            game.RunUntil(() =>
            {
                var shown = rewards.TopViewController.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToList();
                return shown.Contains(level5.rewardData.goldAmount.ToString()) && shown.Contains(level5.rewardData.diamondAmount.ToString());
            }, 600);
            ((LevelUpViewController)rewards.TopViewController).OnContinueClick();
            game.RunUntil(() => rewards.TopViewController is PrizeWheelViewController && !rewards.IsInTransition);
            var wheel = Find<PrizeWheelInteractionController>();
            Assert.Equal("PW_LevelUp", SingleSceneSingleton<RewardManager>.Instance.LastPrizeWheelIdentifer);
            var prize = Sheet.PrizeWheel.GetById("PW_LevelUp").options[wheel.DesiredResult];
            string prizeType = prize.type;

            // The player flicks the wheel; it spins down to the winning piece.
            Flick(wheel);
            game.RunUntil(() => wheel.IsDoneSpinning);
            float stop = Mathf.DeltaAngle(0, wheel.Get<RectTransform>("Wheel").rotation.eulerAngles.z);
            // It aims within 0.4 of a piece (18 degrees) of the piece's middle and stops up to 3 degrees short.
            float middle = ((wheel.DesiredResult + 4) % 8 - 3.5f) * 45f;
            Assert.InRange(stop, middle - 0.4f * 45f - 3f, middle + 0.4f * 45f + 3f);

            game.RunUntil(() =>
            {
                (rewards.TopViewController as PrizeWheelViewController)?.OnContinueClick();
                return rewards.TopViewController is RewardViewController && !rewards.IsInTransition;
            });
            int prizeGold = prizeType == "gold" ? (int)prize.amount : 0;
            int prizeDiamonds = prizeType == "diamond" ? (int)prize.amount : 0;
            Assert.Equal(gold + (int)level5.rewardData.goldAmount + prizeGold, Gold);
            Assert.Equal(diamonds + (int)level5.rewardData.diamondAmount + prizeDiamonds, Diamonds);
            if (prizeType.StartsWith("RI_"))
            {
                Assert.NotNull(Player.RideUnlocks.GetRideById(prizeType));
            }
            if (prizeType.StartsWith("CH_"))
            {
                Assert.NotNull(Player.CharacterUnlocks.GetCharacterById(prizeType));
            }

            // The prize screen offers one more spin for a video; that spin's prize offers none.
            var prizeScreen = (RewardViewController)rewards.TopViewController;
            GameObject spinAgain = prizeScreen.Get<object>("buttonSpinAgain").Get<GameObject>("parentGameObject");
            game.RunUntil(() => spinAgain.activeSelf);
            prizeScreen.OnSpinAgainButtonClick();
            game.RunUntil(() => rewards.TopViewController is PrizeWheelViewController && !rewards.IsInTransition);
            Assert.True(SingleSceneSingleton<RewardManager>.Instance.LastPrizeWheelWasSpinAgainSpinner);
            Flick(wheel);
            game.RunUntil(() => wheel.IsDoneSpinning);
            game.RunUntil(() =>
            {
                (rewards.TopViewController as PrizeWheelViewController)?.OnContinueClick();
                return rewards.TopViewController is RewardViewController && !rewards.IsInTransition;
            });
            game.Frames(30);
            Assert.False(spinAgain.activeSelf);
        }
        finally
        {
            End(game);
        }
    }

    [Fact]
    public void Tickets_refill_on_their_timer_up_to_the_maximum()
    {
        var game = StartAtMenu();
        try
        {
            int max = Player.Experience.PlayerMaxTickets;
            // Empty, the interval just run out: one ticket, and one for the partial interval overdue.
            Player.Currencies.AddTickets(-Tickets, "test", "test", true, true);
            Player.CooldownTimes.SetCooldown(TicketRefresher.C_ticket_timed_refresh, DateTime.UtcNow.AddSeconds(-601));
            game.RunUntil(() => Tickets > 0);
            game.Frames(5);
            Assert.Equal(2, Tickets);

            // Long overdue: capped at the maximum.
            Player.CooldownTimes.SetCooldown(TicketRefresher.C_ticket_timed_refresh, DateTime.UtcNow.AddHours(-5));
            game.RunUntil(() => Tickets > 2);
            Assert.Equal(max, Tickets);
            game.Frames(120);
            Assert.Equal(max, Tickets);
        }
        finally
        {
            End(game);
        }
    }

    /// From the world map, a tap on level 1's node and the ride screen's start, with no tickets.
    static PopupViewController StartLevelWithoutTickets(GameSession game)
    {
        // The timed refill just happened, so none comes during the test.
        Player.CooldownTimes.SetCooldown(TicketRefresher.C_ticket_timed_refresh, DateTime.UtcNow);
        Player.Currencies.AddTickets(-Tickets, "test", "test", true, true);
        // The menu's own popups first (the Facebook connect tease on a later start of the day).
        game.Frames(30);
        game.RunUntil(() =>
        {
            foreach (var shown in Object.FindObjectsOfType<PopupViewController>())
            {
                shown.Back();
            }
            return !PopupUtil.IsShowingAnyPopup;
        });
        OpenWorldMap(game);
        game.RunUntil(() => WorldController.Instance != null && WorldController.Instance.IsInitialised);
        game.Frames(5);
        Assert.True(HostCommands.Tap("Level 1"));
        RunUntilTop<SelectionViewController>(game);
        Find<SelectionStartController>().OnStartLevelButtonClicked(false, true, true);
        game.RunUntil(() => HostCommands.Find(TicketUtil.C_POPUP_MORE_TICKETS) != null);
        return HostCommands.Find(TicketUtil.C_POPUP_MORE_TICKETS).GetComponent<PopupViewController>();
    }

    [Fact]
    public void Without_tickets_the_more_tickets_popup_leads_to_the_store_or_to_a_race_for_a_video()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        var game = StartAtMenu();
        try
        {
            var popup = StartLevelWithoutTickets(game);
            Assert.IsType<MoreTicketsPopupController>(popup);
            game.Frames(30);
            Assert.Contains("popup " + TicketUtil.C_POPUP_MORE_TICKETS, HostCommands.Look());
            Assert.True(HostCommands.Send(TicketUtil.C_POPUP_MORE_TICKETS, "OnNo", null));
            RunUntilTop<StoreViewController>(game);
            game.RunUntil(() => !popup.gameObject.activeSelf);

            game = Restart(game);
            StartLevelWithoutTickets(game);
            game.Frames(30);
            // Yes: the video stand-in is watched to the end and the race starts without a ticket.
            Assert.True(HostCommands.Send(TicketUtil.C_POPUP_MORE_TICKETS, "OnYes", null));
            game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameTest");
            Assert.Equal(0, Tickets);
        }
        finally
        {
            End(game);
        }
    }

    [Fact]
    public void The_race_chest_opens_after_its_races_and_the_ad_chest_after_a_video()
    {
        // A video needs a network: the game's server is set.
        using var server = TestServer.Start();
        var game = StartAtMenu();
        try
        {
            // Two races of three: not ready, a tap gives nothing.
            Player.Chests.IncrementRaceCount();
            Player.Chests.IncrementRaceCount();
            OpenWorldMap(game);
            int gold = Gold, diamonds = Diamonds;
            Assert.True(HostCommands.Send("RaceChestView", "OnReadyClick", null));
            game.Frames(30);
            Assert.Equal(2, (int)Player.Chests.racesCount);
            Assert.Equal(gold, Gold);
            Assert.Equal(diamonds, Diamonds);
            Assert.False(SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing);

            // The free chest opened, its double left unused.
            Assert.True(HostCommands.Send("TimeChestView", "OnReadyClick", null));
            RunUntilTop<ChestRewardViewController>(game);
            CloseChestScreen(game);

            Player.Chests.IncrementRaceCount();
            Assert.True(HostCommands.Send("RaceChestView", "OnReadyClick", null));
            Assert.Equal(0, (int)Player.Chests.racesCount);
            RunUntilTop<ChestRewardViewController>(game);
            // Only the free chests' rewards double by video.
            var chestScreen = (ChestRewardViewController)Navigation.TopViewController;
            Assert.False(chestScreen.Get<GameObject>("buttonDoubleRewards").activeSelf);
            chestScreen.OnOpenChestClick();
            game.Frames(300);
            Assert.False(chestScreen.Get<GameObject>("buttonDoubleRewards").activeSelf);
            CloseChestScreen(game);

            // The ad chest: ready once the world map has found a video; the video opens it.
            game.RunUntil(() => HostCommands.Find("AdChestView") != null
                && HostCommands.Find("AdChestView").GetComponent<TimeAdChestView>().Get<GameObject>("chestReadyButton").activeSelf);
            Assert.True(HostCommands.Send("AdChestView", "OnReadyClick", null));
            game.RunUntil(() => Player.CooldownTimes.IsOnCooldown(TimeAdChestView.C_TIME_AD_CHEST_COOLDOWN_KEY));
            RunUntilTop<ChestRewardViewController>(game);
        }
        finally
        {
            End(game);
        }
    }

    static void CloseChestScreen(GameSession game)
    {
        var chestScreen = (ChestRewardViewController)Navigation.TopViewController;
        chestScreen.OnOpenChestClick();
        game.RunUntil(() =>
        {
            (Navigation.TopViewController as ChestRewardViewController)?.OnContinueClick();
            (Navigation.TopViewController as RewardViewController)?.OnOkButtonClick();
            return Navigation.TopViewController is LevelSelectionViewController && !Navigation.IsInTransition
                && !SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing;
        });
    }

    [Fact]
    public void An_achievement_pays_its_reward_once_and_the_missions_screen_opens_from_the_menu()
    {
        var game = StartAtMenu();
        try
        {
            var achievement = Sheet.Achievements.GetById((int)UphillRushAchievement.UR_PimpedMyRide);
            int diamonds = Diamonds;
            // What the selection screen reports on a first stat upgrade.
            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_PimpedMyRide, 100);
            Assert.True(Player.Achievements.DidCompleteAchievement((int)UphillRushAchievement.UR_PimpedMyRide));
            Assert.Equal(diamonds + (int)achievement.rewardData.diamondAmount, Diamonds);
            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_PimpedMyRide, 100);
            Assert.Equal(diamonds + (int)achievement.rewardData.diamondAmount, Diamonds);
            game.RunUntil(() =>
            {
                (Navigation.TopViewController as RewardViewController)?.OnOkButtonClick();
                return Navigation.TopViewController == Menu && !Navigation.IsInTransition
                    && !SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing;
            });

            Menu.OnMissionsButtonClick();
            RunUntilTop<MissionsViewController>(game);
            Assert.False(Player.Achievements.completedNewAchievement);

            game = Restart(game);
            Assert.True(Player.Achievements.DidCompleteAchievement((int)UphillRushAchievement.UR_PimpedMyRide));
            Assert.Equal(diamonds + (int)achievement.rewardData.diamondAmount, Diamonds);
        }
        finally
        {
            End(game);
        }
    }
}
