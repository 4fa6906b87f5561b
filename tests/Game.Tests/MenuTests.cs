// Main menu routing, settings, the first-run tutorial, translated labels and
// the come-back reward of the local notifications, run from the start.
using System;
using System.Linq;
using FENRIREX;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    /// <summary>
    /// Read anew on each use, so after a restart it returns the player data of the session that is
    /// running now, not the one that has been disposed.
    /// </summary>
    static PlayerData Player => GameController.PlayerData;

    /// <summary>
    /// Looks up the live controllers on each read; First throws when no controller named GUI
    /// exists, so this only works once the main menu scene has built its GUI.
    /// </summary>
    static TSNavigationController Navigation => Object.FindObjectsOfType<TSNavigationController>().First(n => n.name == "GUI");

    /// <summary>
    /// The cast throws if the GUI's root is not the main menu controller.
    /// </summary>
    static MainMenuViewController Menu => (MainMenuViewController)Navigation.rootViewController;

    /// A first start of a new player; the tutorial state is a fresh app's (no step shown yet).
    static GameSession StartNewPlayer(string dataDir = null)
    {
        // TutorialState is static and outlives a session in this test process, so it is set before
        // the start rather than after it.
        TutorialManager.TutorialState = TutorialState.NONE;
        // A null dataDir gives a fresh temporary folder; passing an earlier session's folder
        // starts on its saved data.
        return GameSession.Start(dataDir);
    }

    /// A player past the tutorial (finished the way the game stores it), started again at the menu.
    static GameSession StartAfterTutorial()
    {
        string dataDir;
        // The first session is used only to finish the tutorial and save that; disposing it resets
        // the engine, so the next start reads everything back from the folder.
        using (var first = StartNewPlayer())
        {
            dataDir = first.DataDir;
            // Ends the tutorial through the manager itself, so the flags are stored the same way
            // the game stores them.
            Singleton<TutorialManager>.Instance.EndTutorial();
            // The day's login reward is taken now, so the next start opens on the menu itself.
            Menu.CheckDailyLogin();
        }
        // Start returns once the MainMenu scene is active, but the menu may not yet be on top or
        // may still be animating in.
        var game = GameSession.Start(dataDir);
        RunUntilShown(game, Menu);
        return game;
    }

    /// Waits until the screen is on top and its transition is over.
    static void RunUntilShown(GameSession game, TSViewController screen)
    {
        // Both the screen's and the controller's transitions must be over, so the next push or pop
        // begins from a stack that is no longer moving.
        game.RunUntil(() => Navigation.TopViewController == screen && !screen.IsInTransition && !Navigation.IsInTransition);
    }

    static void BackToMenu(GameSession game)
    {
        // Pops every pushed screen so the root menu is on top again.
        Navigation.PopToRootViewController(false);
        RunUntilShown(game, Menu);
    }

    [Fact]
    public void Each_main_menu_button_pushes_its_screen()
    {
        using (var game = StartAfterTutorial())
        {
            // Character, ride and endless mode all lead to the same selection screen. Play is last
            // because its screen is not popped, and the loop ends there.
            var routes = new (Action click, string field)[]
            {
                (Menu.OnStoreButtonClick, "storeViewController"),
                (Menu.OnCharacterSelectButtonClick, "selectionViewController"),
                (Menu.OnRideSelectButtonClick, "selectionViewController"),
                (Menu.OnOpenLevelCreatorButtonClick, "levelCreatorCreateViewController"),
                (Menu.OnEndlessModeButtonClick, "selectionViewController"),
                (Menu.OnDailyChallengeModeButtonClick, "dailyChallengeViewController"),
                (Menu.OnMultiplayerModeButtonClick, "multiplayerViewController"),
                (Menu.OnSettingsButtonClick, "settingsViewController"),
                (Menu.OnMissionsButtonClick, "missionsViewController"),
                (Menu.OnPlayButtonClick, "levelSelectionViewController"),
            };
            foreach (var route in routes)
            {
                // route.field names the menu member from which Get returns the screen expected
                // after the click.
                var screen = Menu.Get<TSViewController>(route.field);
                route.click();
                // Waits only for the screen to be on top. BackToMenu then waits for the menu
                // itself to settle.
                game.RunUntil(() => Navigation.TopViewController == screen);
                if (route.field != "levelSelectionViewController")
                {
                    BackToMenu(game);
                }
            }
        }
    }

    /// <summary>
    /// Checks both sides: the live mixer volumes in this session, then the saved values after a
    /// restart on the same folder.
    /// </summary>
    [Fact]
    public void A_volume_change_in_settings_reaches_the_mixer_and_the_saved_player_data()
    {
        string dataDir;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            var settings = Menu.Get<SettingsViewController>("settingsViewController");
            Menu.OnSettingsButtonClick();
            RunUntilShown(game, settings);
            // Setting a UI Slider's value runs its onValueChanged listeners at once, so the mixer
            // can be read on the next lines with no frame stepped.
            settings.Get<UnityEngine.UI.Slider>("sliderMusic").value = 0.5f;
            settings.Get<UnityEngine.UI.Slider>("sliderSoundFX").value = 0f;
            var applier = PlayerAudioSettingApplier.Instance;
            float music, sfx;
            Assert.True(applier.Get<UnityEngine.Audio.AudioMixer>("musicAudioMixer").GetFloat("Music-Volume", out music));
            Assert.True(applier.Get<UnityEngine.Audio.AudioMixer>("sfxAudioMixer").GetFloat("SFX-Volume", out sfx));
            // The slider's 0.5 is expected in decibels: 20 × log10(0.5) ≈ -6.021, compared to
            // three decimal places.
            Assert.Equal(20f * Mathf.Log10(0.5f), music, 3);
            // A slider at 0 is expected at -80, not the negative infinity the decibel formula
            // would give for zero.
            Assert.Equal(-80f, sfx);
            BackToMenu(game);
        }
        // The second start reads only what the first session saved.
        using (var game = GameSession.Start(dataDir))
        {
            Assert.Equal(0.5f, (float)Player.musicVolume);
            Assert.Equal(0f, (float)Player.sfxVolume);
        }
    }

    [Fact]
    public void The_guides_followed_without_the_skip_lead_through_level_2_to_the_end_of_the_tutorial()
    {
        string dataDir;
        using (var game = StartNewPlayer())
        {
            dataDir = game.DataDir;
            // For a new player the first screen is the tutorial's character choice.
            var tutorial = Menu.Get<TutorialViewController>("tutorialCharacterSelectViewController");
            RunUntilShown(game, tutorial);
            tutorial.OnMaleButtonClick();
            game.Frames(30);
            tutorial.OnContinueButtonClick();
            game.RunUntil(() => Singleton<TutorialManager>.Instance.IsShowing("step_3"));
            // Presses OK on the step_3 guide through the host. Without it the first race never
            // reaches Playing.
            HostCommands.Send("step_3", "OkButtonPressed", null);
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            // A time raced, so level 1 counts as played and level 2 opens.
            game.Frames(60);
            // Sends the finish-line trigger as if the player's body had entered it; the assert
            // checks the message reached its target.
            Assert.True(HostCommands.Send("FinishLine", "OnTriggerEnter", "PhysicalPlayer"));
            // Kept so the results screen can be read from this race's navigation once the rewards
            // are closed.
            var race = LevelManager.Instance.gameHUDViewController.NavigationController;
            // Each frame, OK is pressed on any reward screen on top of RewardGUI, so rewards shown
            // one after another are all closed; the `?.` skips frames where none is on top.
            game.RunUntil(() =>
            {
                (HostCommands.Find("RewardGUI").GetComponent<TSNavigationController>().TopViewController as RewardViewController)?.OnOkButtonClick();
                return Singleton<TutorialManager>.Instance.IsShowing("step_6");
            });
            var results = (ResultsViewController)race.TopViewController;
            // The Menu button is pressed only after the results screen has done its level-up
            // check.
            game.RunUntil(() => results.Get<bool>("didCheckLevelUp"));
            results.OnMenuButtonClick();
            // The world map's guide points at level 2; its tap guides on to the ride screen's.
            game.RunUntil(() => Singleton<TutorialManager>.Instance.IsShowing("step_7"));
            RunUntilShown(game, Menu.Get<LevelSelectionViewController>("levelSelectionViewController"));
            // Taps the world map button named "Level 2"; false would mean the host found nothing
            // to tap.
            Assert.True(HostCommands.Tap("Level 2"));
            game.RunUntil(() => Singleton<TutorialManager>.Instance.IsShowing("step_9"));
            // The ride screen's guides go from a stat raised by video to its Back, then level 2 is started again.
            var rides = Menu.Get<SelectionViewController>("selectionViewController");
            RunUntilShown(game, rides);
            HostCommands.Send("step_9", "OkButtonPressed", null);
            // Raises stat index 1 by watching a video, the action the step_9 guide leads to.
            rides.PurchaseStatWithAd(1);
            game.RunUntil(() => Singleton<TutorialManager>.Instance.IsShowing("step_13"));
            rides.Back();
            RunUntilShown(game, Menu.Get<LevelSelectionViewController>("levelSelectionViewController"));
            Assert.True(HostCommands.Tap("Level 2"));
            RunUntilShown(game, rides);
            Assert.True(HostCommands.Tap("ButtonSelectionStart"));
            // The power-up screen's guide gives a power-up; its use in the race leads to the diamond's guide.
            game.RunUntil(() => Singleton<TutorialManager>.Instance.IsShowing("step_14"));
            var powerups = Object.FindObjectOfType<PowerupViewController>();
            // Buys the first consumable power-up in the screen's list with diamonds; FindIndex
            // gives -1 if the list holds none.
            powerups.OnBuyDiamondsButtonClicked(powerups.Get<System.Collections.Generic.List<DataPowerup>>("activePowerupData").FindIndex(p => p.isConsumable));
            game.RunUntil(() => LevelManager.Instance.GameState == GameState.Playing);
            LevelManager.Instance.gameHUDViewController.OnButtonPowerupPressTutorial(true);
            // The tutorial state is a step number: 15 follows the power-up's use, and -1 (asserted
            // below) means the tutorial is done.
            game.RunUntil(() => TutorialManager.TutorialState == 15);
            // Picking up Pickup#1 shows step_16 in the same frame, so it is asserted with no frame
            // stepped.
            Assert.True(HostCommands.Send("Pickup#1", "OnTriggerEnter", "PhysicalPlayer"));
            Assert.True(Singleton<TutorialManager>.Instance.IsShowing("step_16"));
            Assert.True(HostCommands.Send("FinishLine", "OnTriggerEnter", "PhysicalPlayer"));
            game.RunUntil(() => Player.didPlayTutorial);
            Assert.Equal(-1, TutorialManager.TutorialState);
        }
        using (var game = GameSession.Start(dataDir))
        {
            // The flag that ends the tutorial has been saved and is read back on a new start.
            Assert.True(Player.didPlayTutorial);
        }
    }

    [Fact]
    public void A_new_player_chooses_a_character_races_and_ends_the_tutorial_marked_done()
    {
        string dataDir;
        using (var game = StartNewPlayer())
        {
            dataDir = game.DataDir;
            var tutorial = Menu.Get<TutorialViewController>("tutorialCharacterSelectViewController");
            RunUntilShown(game, tutorial);
            // A new player's first guide is already showing when the character screen has settled.
            Assert.True(Singleton<TutorialManager>.Instance.IsShowing("step_1"));

            tutorial.OnFemaleButtonClick();
            Assert.True(Singleton<TutorialManager>.Instance.IsShowing("step_2"));
            // Choosing female selects the CH_Girl skin at once.
            Assert.Equal("CH_Girl", (string)Player.CharacterSkinSelections.mainSelectedSkin.identifier);
            game.Frames(30);
            tutorial.OnContinueButtonClick();
            // The first race's guide holds its countdown until the guide's OK, and look tells it.
            game.RunUntil(() => Singleton<TutorialManager>.Instance.IsShowing("step_3"));
            // Look returns a text description of what is showing, which lists the active guide as
            // "step step_3".
            Assert.Contains("step step_3", HostCommands.Look());
            Assert.True(HostCommands.Send("step_3", "OkButtonPressed", null));
            game.RunUntil(() => LevelManager.Instance != null && LevelManager.Instance.GameState == GameState.Playing);
            // The tutorial's first race is level index 1, and tutorial step 3 stays current while
            // it runs.
            Assert.Equal(1, (int)Player.selectedLevelIndex);
            Assert.Equal(3, TutorialManager.TutorialState);

            // The first race's pause screen offers to skip the rest; the player says yes.
            LevelManager.Instance.ShowPause();
            var race = LevelManager.Instance.gameHUDViewController.NavigationController;
            // The pause screen is pushed on the race's own navigation, not the menu's GUI.
            game.RunUntil(() => race.TopViewController is PausedViewController && !race.IsInTransition);
            ((PausedViewController)race.TopViewController).OnSkipTutorialButtonClick();
            game.RunUntil(() => Object.FindObjectsOfType<PopupViewController>().Any(p => p.name == "PopupSkipTutorial"));
            Object.FindObjectsOfType<PopupViewController>().First(p => p.name == "PopupSkipTutorial").OnYes();
            // Saying yes loads the main menu scene; the scene name is checked first so Navigation
            // is read only once that scene is active.
            game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu" && Navigation != null);
            Assert.Equal(-1, TutorialManager.TutorialState);
            Assert.True(Player.didPlayTutorial);

            // The day's login reward shows; its Continue closes it once its days have come in.
            game.RunUntil(() => Navigation.TopViewController is DailyBonusViewController && !Navigation.IsInTransition);
            var daily = (DailyBonusViewController)Navigation.TopViewController;
            // RunUntil repeats the click each frame until the bonus screen is no longer on top,
            // and fails the test after its frame limit.
            game.RunUntil(() =>
            {
                daily.OnContinueClick();
                return Navigation.TopViewController != daily;
            });
        }
        using (var game = GameSession.Start(dataDir))
        {
            Assert.True(Player.didPlayTutorial);
            Assert.Equal("CH_Girl", (string)Player.CharacterSkinSelections.mainSelectedSkin.identifier);
            game.Frames(120);
            // After 120 frames the top screen is still not the tutorial, so the saved state kept
            // the tutorial from starting again.
            Assert.NotEqual(Menu.Get<TSViewController>("tutorialCharacterSelectViewController"), Navigation.TopViewController);
        }
    }

    static string NotificationFile(GameSession game)
    {
        // The later tests build this same path from dataDir alone after their session is disposed,
        // because this helper needs a live session.
        return System.IO.Path.Combine(game.DataDir, "NotificationData", "NotificationData.json");
    }

    /// The reward handler reads its saved dates once the player is past the tutorial and the menu is up.
    static void RunUntilDateDataLoaded(GameSession game)
    {
        // dateData is read through Get; once it is set and the RewardManager exists, the handler
        // can schedule and grant rewards.
        game.RunUntil(() => Singleton<NotificationsRewardHandler>.Instance.Get<NotificationRewardDateData>("dateData") != null
            && SingleSceneSingleton<RewardManager>.Instance != null);
        game.Frames(1);
    }

    [Fact]
    public void The_come_back_ride_is_scheduled_on_leaving_and_granted_on_return_after_the_trigger_time_only()
    {
        string dataDir, rideId;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            RunUntilDateDataLoaded(game);
            // The ride that the come-back reward will offer, taken before leaving so it can be
            // looked for afterwards.
            rideId = SingleSceneSingleton<RewardManager>.Instance.GetNextAvailableFreeRideReward().identifier;

            // Losing focus is when the reward is scheduled and saved.
            Assert.True(HostCommands.Run("focus false"));
            game.Frames(2);
            // Notification 5 is scheduled 86400 seconds ahead (24 × 60 × 60, one day), as logged
            // by the Android call.
            Assert.Contains(game.Log, l => l.Contains("AndroidJavaObject.Call ScheduleNotification(5,") && l.EndsWith(", 86400)"));
            Assert.Contains(rideId, System.IO.File.ReadAllText(NotificationFile(game)));

            // Back a moment later, long before the day is over: no ride.
            Assert.True(HostCommands.Run("focus true"));
            game.Frames(2);
            // No ride is unlocked on a quick return, and the scheduled notification is cancelled.
            Assert.Null(Player.RideUnlocks.GetRideById(rideId));
            Assert.Contains(game.Log, l => l.Contains("AndroidJavaObject.Call CancelScheduledNotification(5)"));
        }

        // The time to wait before the reward, as saved, is made zero: leaving and coming back is then after it.
        string file = System.IO.Path.Combine(dataDir, "NotificationData", "NotificationData.json");
        var data = JsonUtility.FromJson<NotificationRewardDateData>(System.IO.File.ReadAllText(file));
        // With a wait of zero, the return that follows is already after the trigger time.
        data.triggerDeltaDate = 0;
        System.IO.File.WriteAllText(file, JsonUtility.ToJson(data));
        using (var game = GameSession.Start(dataDir))
        {
            RunUntilDateDataLoaded(game);
            Assert.True(HostCommands.Run("focus false"));
            game.Frames(2);
            Assert.True(HostCommands.Run("focus true"));
            game.Frames(2);
            // This time the return grants the ride.
            Assert.NotNull(Player.RideUnlocks.GetRideById(rideId));
        }
        using (var game = GameSession.Start(dataDir))
        {
            // A third start shows the unlocked ride was saved.
            Assert.NotNull(Player.RideUnlocks.GetRideById(rideId));
        }
    }

    /// <summary>
    /// German is matched directly. For French the first language, en-US, is used and marked as a
    /// fallback.
    /// </summary>
    [Theory]
    [InlineData("German", "de-DE", false, "MEHRSPIELER")]
    [InlineData("French", "en-US", true, "MULTIPLAYER")]
    public void Labels_follow_the_device_language_or_fall_back_to_the_first_one(string device, string language, bool fallback, string label)
    {
        // The language chosen last is kept for the app's run only: each start here is a new run.
        var chosen = typeof(TSLocalization).GetField("currentLocalizationIdentifier", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // Clears the remembered language so this start picks one from GAME_LANGUAGE.
        chosen.SetValue(null, null);
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", device);
        try
        {
            using (var game = StartNewPlayer())
            {
                Assert.Equal(language, TSLocalization.Instance.CurrentLanguage.languageString);
                Assert.Equal(fallback, TSLocalization.Instance.IsFallbackLanguage);
                // The main menu's multiplayer label shows the chosen language's text.
                Assert.Equal(label, Menu.transform.Find("TextMultiplayer").GetComponent<UnityEngine.UI.Text>().text);
            }
        }
        finally
        {
            // Runs even when an assert fails, so the language, the remembered choice and the
            // tutorial state left by this new player do not reach later tests.
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
            chosen.SetValue(null, null);
            TutorialManager.TutorialState = TutorialState.NONE;
        }
    }

    [Fact]
    public void The_token_set_before_leaving_a_race_routes_the_menu_to_its_screen_and_is_cleared()
    {
        using (var game = StartAfterTutorial())
        {
            // None is expected to leave the player on the menu itself.
            var routes = new (NavigateToType token, string field)[]
            {
                (NavigateToType.Store, "storeViewController"),
                (NavigateToType.LevelCreator_TopRated, "levelCreatorTopRatedViewController"),
                (NavigateToType.Multiplayer_Lobby, "multiplayerViewController"),
                (NavigateToType.DailyChallenge, "dailyChallengeViewController"),
                (NavigateToType.None, null),
            };
            foreach (var route in routes)
            {
                // A campaign race, left with the token its end screen set.
                Player.selectedLevelIndex = 1;
                Player.selectedWorldIndex = 1;
                GameController.Instance.InitializeNormalGameMode();
                GameController.Instance.StartCampaignGameFromMenu(null, true);
                game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameTest" && LevelManager.Instance != null);
                game.Frames(30);
                // Set as the race's end screen would set it, just before the menu scene is loaded.
                Player.navigateToToken = route.token;
                GameController.Instance.LoadMainMenuScene();
                game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu"
                    && Object.FindObjectsOfType<TSNavigationController>().Any(n => n.name == "GUI"));
                // For None the expected screen is the menu itself.
                var screen = route.field == null ? Menu : Menu.Get<TSViewController>(route.field);
                // On the way back a pack preview may show first; the player closes it.
                Func<PackPopupViewController> preview = () => Object.FindObjectsOfType<PackPopupViewController>().FirstOrDefault(p => p.Get<Action>("onClosed") != null);
                // Waits for whichever comes first, the routed screen or a pack preview in front of
                // it.
                game.RunUntil(() => Navigation.TopViewController == screen || preview() != null);
                if (preview() != null)
                {
                    preview().Hide();
                }
                RunUntilShown(game, screen);
                // The token is cleared once it has been used, so a later return to the menu does
                // not route again.
                Assert.Equal(NavigateToType.None, Player.navigateToToken);
                if (route.field != null)
                {
                    BackToMenu(game);
                }
            }
        }
    }

    [Fact]
    public void Back_on_the_main_menu_quits_only_once_the_tutorial_is_over()
    {
        using (var game = StartNewPlayer())
        {
            RunUntilShown(game, Menu.Get<TSViewController>("tutorialCharacterSelectViewController"));
            // During the tutorial, Back must not ask the engine to quit.
            Menu.Back();
            game.Frames(2);
            Assert.False(Engine.QuitRequested);
            // This player is left mid-tutorial, and the static state would otherwise carry into
            // the next start.
            TutorialManager.TutorialState = TutorialState.NONE;
        }
        using (var game = StartAfterTutorial())
        {
            // Past the tutorial, one frame after Back is enough for the quit request.
            Menu.Back();
            game.Frames(1);
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void The_control_scheme_chosen_in_settings_is_saved()
    {
        string dataDir;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            // A new player starts with button controls.
            Assert.Equal(PlayerControlType.Buttons, Player.activeControlType);
            var settings = Menu.Get<SettingsViewController>("settingsViewController");
            Menu.OnSettingsButtonClick();
            RunUntilShown(game, settings);
            // Tapping the TiltControl option changes the control type at once, with no frame
            // stepped.
            Assert.True(HostCommands.Tap("TiltControl"));
            Assert.Equal(PlayerControlType.Tilt, Player.activeControlType);
        }
        using (var game = GameSession.Start(dataDir))
        {
            Assert.Equal(PlayerControlType.Tilt, Player.activeControlType);
        }
    }

    [Fact]
    public void A_broken_dates_file_is_saved_anew_and_the_come_back_ride_still_waits_a_day()
    {
        string dataDir;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            RunUntilDateDataLoaded(game);
        }

        // The saved dates were cut off while being written.
        System.IO.File.WriteAllText(System.IO.Path.Combine(dataDir, "NotificationData", "NotificationData.json"), "{\"firstStartupDate\":");
        using (var game = GameSession.Start(dataDir))
        {
            RunUntilDateDataLoaded(game);
            string rideId = SingleSceneSingleton<RewardManager>.Instance.GetNextAvailableFreeRideReward().identifier;
            Assert.True(HostCommands.Run("focus false"));
            game.Frames(2);
            // Even from a broken file, the reward is scheduled a full day (86400 seconds) ahead,
            // not at once.
            Assert.Contains(game.Log, l => l.Contains("AndroidJavaObject.Call ScheduleNotification(5,") && l.EndsWith(", 86400)"));
            Assert.True(HostCommands.Run("focus true"));
            game.Frames(2);
            // A quick return still grants nothing.
            Assert.Null(Player.RideUnlocks.GetRideById(rideId));
        }
    }

    [Fact]
    public void A_start_after_the_trigger_time_grants_the_come_back_ride_once()
    {
        string dataDir, rideId;
        using (var game = StartAfterTutorial())
        {
            dataDir = game.DataDir;
            RunUntilDateDataLoaded(game);
            Assert.True(HostCommands.Run("focus false"));
            game.Frames(2);
            // The ride id is taken from the saved file, which leaving has just written.
            rideId = JsonUtility.FromJson<NotificationRewardDateData>(System.IO.File.ReadAllText(NotificationFile(game))).rewardRideIdentifier;
            Assert.False(string.IsNullOrEmpty(rideId));
        }

        // The app was closed while away; the saved trigger time has passed when it starts again.
        string file = System.IO.Path.Combine(dataDir, "NotificationData", "NotificationData.json");
        var data = JsonUtility.FromJson<NotificationRewardDateData>(System.IO.File.ReadAllText(file));
        // DateTime.Now ticks are in local time; one hour back puts the trigger in the past for the
        // next start.
        data.notificationTriggerDate = DateTime.Now.AddHours(-1).Ticks;
        System.IO.File.WriteAllText(file, JsonUtility.ToJson(data));
        using (var game = GameSession.Start(dataDir))
        {
            RunUntilDateDataLoaded(game);
            // The ride is granted on start, with no leaving and return needed.
            game.RunUntil(() => Player.RideUnlocks.GetRideById(rideId) != null);
            // After granting, the saved trigger date goes back to 0 and the ride id is cleared, so
            // the reward cannot be granted twice.
            game.RunUntil(() => JsonUtility.FromJson<NotificationRewardDateData>(System.IO.File.ReadAllText(file)).notificationTriggerDate == 0);
            Assert.True(string.IsNullOrEmpty(JsonUtility.FromJson<NotificationRewardDateData>(System.IO.File.ReadAllText(file)).rewardRideIdentifier));
        }
    }

    [Fact]
    public void Settings_open_the_privacy_and_terms_links_offer_restore_purchases_on_iOS_only_and_no_Facebook_connect_offline()
    {
        using (var game = StartAfterTutorial())
        {
            var settings = Menu.Get<SettingsViewController>("settingsViewController");
            Menu.OnSettingsButtonClick();
            RunUntilShown(game, settings);
            settings.OnPrivacyPolicyButtonClick();
            settings.OnTermsOfUseButtonClick();
            // OpenURL calls show up in the log, which is how the two links are checked.
            Assert.Contains(game.Log, l => l.StartsWith("Log: OpenURL: ") && l.Contains("privacy-policy"));
            Assert.Contains(game.Log, l => l.StartsWith("Log: OpenURL: ") && l.Contains("terms-of-use"));

            // Without a server there is no network: Facebook connect shows the no-internet popup and signs in no one.
            Assert.True(HostCommands.Send("SettingsViewController", "OnConnectWithFacebookButtonClick", null));
            // The popup is looked for by its name, error_nointernet, in Look's description.
            game.RunUntil(() => HostCommands.Look().Contains("popup error_nointernet"));
            Assert.False(SocialNetworkWrapper.Instance.IsLoggedInToNetwork(TSSocialNetwork.Facebook));
            // The popup is closed before the restore checks.
            Assert.True(HostCommands.Send("error_nointernet", "OnClose", null));

            // Restoring is the App Store's: elsewhere its button is hidden.
            Assert.NotEqual(RuntimePlatform.IPhonePlayer, Application.platform);
            Assert.False(settings.Get<UnityEngine.UI.Button>("buttonRestorePurchases").gameObject.activeSelf);

            // On iOS it shows; the store has nothing to restore.
            BackToMenu(game);
            // The variable is set before the settings screen is shown again, so this showing sees
            // the iPhone platform.
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
            try
            {
                Menu.OnSettingsButtonClick();
                RunUntilShown(game, settings);
                Assert.True(HostCommands.Tap("buttonRestorePurchases"));
                // The restore runs and the store's log reports that there was nothing to restore.
                Assert.Contains(game.Log, l => l.Contains("Store (stand-in): restore: nothing to restore"));
                Assert.DoesNotContain(game.Log, l => l.Contains("ProcessPurchase"));
                // No purchase was processed, and the dark overlay is hidden again once the restore
                // is over.
                Assert.False(settings.Get<GameObject>("objectBlackOverlay").activeSelf);
            }
            finally
            {
                // Cleared in finally, so later tests run on the host platform even if an assert
                // here fails.
                Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
            }
        }
    }
}
