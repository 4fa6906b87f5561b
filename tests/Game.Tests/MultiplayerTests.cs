// Multiplayer, run from the start against the server stand-in: the lobby lists and finds
// matches, a race is recorded and uploaded, the other player races it and records one back, and the
// first player races that recorded match; the locked button, no server answer, and the round rules.
using System;
using System.Linq;
using System.Threading;
using Assets.Scripts;
using FENRIREX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MultiplayerTests : IDisposable
{
    /// The players are told apart by their Spil user id; the other tests run as the default user.
    public void Dispose()
    {
        Environment.SetEnvironmentVariable("SPIL_STANDIN_USER_ID", null);
    }

    static TSNavigationController Navigation => Object.FindObjectsOfType<TSNavigationController>().FirstOrDefault(n => n.name == "GUI");
    static MainMenuViewController Menu => (MainMenuViewController)Navigation.rootViewController;
    static MultiplayerController Multiplayer => MultiplayerController.Instance;
    static SelectionViewController Selection => Menu.Get<SelectionViewController>("selectionViewController");

    /// The server answers in real time: frames wait a little for it.
    static Func<bool> Waiting(Func<bool> condition)
    {
        return () =>
        {
            if (condition())
            {
                return true;
            }
            Thread.Sleep(2);
            return false;
        };
    }

    /// A new player past the tutorial with the given stars (levels finished in three-star time); its data folder.
    static string NewPlayer(string id, int stars)
    {
        Environment.SetEnvironmentVariable("SPIL_STANDIN_USER_ID", id);
        using (var first = GameSession.Start())
        {
            for (int level = 1; level <= stars / 3; level++)
            {
                GameController.PlayerData.LevelScores.SetLevelScore(level, 100, 1f, false);
            }
            Singleton<TutorialManager>.Instance.EndTutorial();
            return first.DataDir;
        }
    }

    /// The player's game started again, at the main menu once the popups of the start are closed.
    static GameSession StartAtMenu(string id, string dataDir)
    {
        Environment.SetEnvironmentVariable("SPIL_STANDIN_USER_ID", id);
        var game = GameSession.Start(dataDir);
        game.Frames(120);
        game.RunUntil(() => !Navigation.IsInTransition);
        Navigation.PopToRootViewController(false);
        PopupUtil.CloseAll(false);
        game.RunUntil(() => Navigation.TopViewController == Menu && !Navigation.IsInTransition && !PopupUtil.IsShowingAnyPopup);
        return game;
    }

    static void RunUntilLobbyListed(GameSession game)
    {
        game.RunUntil(Waiting(() => SceneManager.GetActiveScene().name == "MainMenu" && Navigation != null && !Navigation.IsInTransition
            && Navigation.TopViewController is MultiplayerViewController lobby && !lobby.Get<bool>("isBusy")));
    }

    static MultiplayerViewController OpenLobby(GameSession game)
    {
        Assert.True(HostCommands.Tap("ButtonMultiplayer"));
        RunUntilLobbyListed(game);
        return (MultiplayerViewController)Navigation.TopViewController;
    }

    /// The lobby's match is ready: the selection screen's start loads the endless race.
    static void StartRace(GameSession game)
    {
        game.RunUntil(Waiting(() => Navigation.TopViewController == Selection && !Navigation.IsInTransition));
        Selection.Get<SelectionStartController>("selectionStartController").OnStartButtonClick();
        game.RunUntil(() => SceneManager.GetActiveScene().name == "GameEndless" && LevelManager.Instance != null && LevelManager.Instance.GameState == GameState.Playing);
    }

    /// The racing player falls below the track, which ends an endless race; its results come up.
    static ResultsViewController FallToResults(GameSession game)
    {
        var body = LevelManager.Instance.PhysicalPlayer.rigidbody;
        body.position = new Vector3(body.position.x, -100f, 0f);
        var race = LevelManager.Instance.gameHUDViewController.NavigationController;
        game.RunUntil(() => race.TopViewController is ResultsViewController results && !race.IsInTransition && results.Get<bool>("didCheckLevelUp"));
        return (ResultsViewController)race.TopViewController;
    }

    /// Next on the results of a recorded race: the race chest, its continue, the menu (its promo popup
    /// closed) and the lobby listing the matches again.
    static void NextToLobby(GameSession game, ResultsViewController results)
    {
        var race = results.NavigationController;
        results.OnNextButtonClick();
        game.RunUntil(() => race.TopViewController is ChestResultViewController && !race.IsInTransition);
        ((ChestResultViewController)race.TopViewController).OnContinueClick();
        game.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && Navigation != null && !Navigation.IsInTransition);
        game.Frames(10);
        var promo = Object.FindObjectsOfType<PackPopupViewController>().FirstOrDefault(p => p.IsShowing);
        if (promo != null)
        {
            promo.Get<IAPPackView>("iapPackView").OnCloseRequest();
        }
        RunUntilLobbyListed(game);
    }

    [Fact]
    public void A_recorded_match_is_uploaded_listed_found_raced_back_and_its_recording_raced()
    {
        using (TestServer.Start())
        {
            string first = NewPlayer("player-a", 6);
            string second = NewPlayer("player-b", 6);

            // No match waits for a player: the race records a new match, uploaded on Next.
            using (var game = StartAtMenu("player-a", first))
            {
                var lobby = OpenLobby(game);
                Assert.Empty(Multiplayer.Matches);
                lobby.OnNewMatchButtonClick();
                StartRace(game);
                Assert.Equal(MultiplayerStateType.None, Multiplayer.MultiplayerState);
                Assert.True(Multiplayer.IsRecordingAMatch);
                Assert.Null(LevelManager.Instance.GhostPlayer);
                NextToLobby(game, FallToResults(game));

                var match = Assert.Single(Multiplayer.Matches);
                Assert.Single(match.Players);
                Assert.True(match.GetOwnPlayer().IsReady);
                Assert.False(match.IsOwnTurn());
            }

            // The other player finds it, races its recording, then records a race back.
            using (var game = StartAtMenu("player-b", second))
            {
                var lobby = OpenLobby(game);
                Assert.Empty(Multiplayer.Matches);
                lobby.OnNewMatchButtonClick();
                StartRace(game);
                Assert.Equal(MultiplayerStateType.PlayingMatch, Multiplayer.MultiplayerState);
                Assert.Equal("player-a", Multiplayer.CurrentMatch.GetOtherPlayer(null).Id);
                Assert.NotNull(LevelManager.Instance.GhostPlayer);
                var results = FallToResults(game);
                var own = Multiplayer.CurrentMatch.GetOwnPlayer();
                Assert.Equal(1, own.Wins + own.Losses);
                // The results show both players, the recording's distance beside the other's name.
                var panels = results.Get<System.Collections.Generic.List<ResultsViewController.ResultsPlayerObject>>("playerObjects");
                Assert.Equal(Multiplayer.CurrentMatch.GetOtherPlayer(own).PlayerName, panels[1].textPlayerName.text);
                Assert.Equal(Mathf.RoundToInt(Multiplayer.CurrentMatch.GetOtherPlayer(own).Distance) + "m", panels[1].textDistance.text);

                results.OnNextButtonClick();
                game.RunUntil(() => Multiplayer.MultiplayerState == MultiplayerStateType.RecordingExistingMatch && LevelManager.Instance != null
                    && LevelManager.Instance.GameState == GameState.Playing);
                Assert.True(Multiplayer.IsRecordingAMatch);
                NextToLobby(game, FallToResults(game));

                var match = Assert.Single(Multiplayer.Matches);
                Assert.Equal(2, match.Players.Count);
                Assert.True(match.GetOwnPlayer().IsReady);
                Assert.False(match.IsOwnTurn());
            }

            // Back to the first player: the match is theirs to race, against the recording made for them.
            using (var game = StartAtMenu("player-a", first))
            {
                var lobby = OpenLobby(game);
                var match = Assert.Single(Multiplayer.Matches);
                Assert.True(match.IsOwnTurn());
                Assert.Equal(1, match.GetOwnPlayer().Wins + match.GetOwnPlayer().Losses);
                lobby.OnMatchClicked(0);
                StartRace(game);
                Assert.Equal(MultiplayerStateType.PlayingMatch, Multiplayer.MultiplayerState);
                Assert.Equal("player-b", Multiplayer.CurrentMatch.GetOtherPlayer(null).Id);
                Assert.NotNull(LevelManager.Instance.GhostPlayer);
            }
        }
    }

    [Fact]
    public void With_too_few_stars_the_multiplayer_button_stays_locked()
    {
        using (var game = StartAtMenu("player-locked", NewPlayer("player-locked", 3)))
        {
            Assert.False(Menu.Get<GameObject>("objectButtonMultiplayerUnlocked").activeSelf);
            Assert.True(Menu.Get<GameObject>("objectButtonMultiplayerLocked").activeSelf);
            Assert.Equal("3 / 6", Menu.Get<UnityEngine.UI.Text>("textStarAmountLocked").text);
            Assert.False(HostCommands.Tap("ButtonMultiplayer"));
            game.Frames(60);
            Assert.Same(Menu, Navigation.TopViewController);
        }
    }

    static string ShownPopup()
    {
        var shown = PopupController.Instance.Get<PopupController.QueuedPopup>("currentActivePopup");
        return shown != null ? shown.identifier : null;
    }

    [Fact]
    public void Without_a_server_answer_the_lobby_shows_the_no_internet_popup_and_starts_no_race()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        using (var game = StartAtMenu("player-offline", NewPlayer("player-offline", 6)))
        {
            var lobby = OpenLobby(game);
            Assert.Empty(Multiplayer.Matches);
            Assert.Equal("error_nointernet", ShownPopup());
            PopupUtil.CloseAll(false);
            game.RunUntil(() => !PopupUtil.IsShowingAnyPopup);

            lobby.OnNewMatchButtonClick();
            game.RunUntil(() => !lobby.Get<bool>("isBusy"));
            Assert.Equal("error_nointernet", ShownPopup());
            Assert.Equal(MultiplayerStateType.None, Multiplayer.MultiplayerState);
            game.Frames(60);
            Assert.Same(lobby, Navigation.TopViewController);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }

    /// What the race's end (LevelManager) and the results' Next (ResultsViewController) call.
    static void RecordAndUpload(GameSession game, float distance)
    {
        Multiplayer.RegisterMatchDataForNewMatch(new MatchDataObject(new byte[] { 1, 2, 3 }, new[] { "Endless_1" }, new[] { 0 }), distance);
        Multiplayer.UploadData();
        string error = "pending";
        game.RunUntil(Waiting(() =>
        {
            if (error == "pending")
            {
                error = null;
                Multiplayer.ListMatches(e => error = e ?? (Multiplayer.Matches.Count > 0 ? "listed" : "pending"));
            }
            return error == "listed";
        }));
    }

    static void ListMatches(GameSession game)
    {
        bool done = false;
        Multiplayer.ListMatches(e => { Assert.Null(e); done = true; });
        game.RunUntil(Waiting(() => done));
    }

    static void FindMatch(GameSession game)
    {
        bool done = false;
        Multiplayer.FindRandomMatch(e => { Assert.Null(e); done = true; });
        game.RunUntil(Waiting(() => done));
    }

    [Fact]
    public void Own_matches_are_not_found_and_a_round_is_won_by_the_longer_distance_a_retry_replacing_it()
    {
        using (TestServer.Start())
        {
            Environment.SetEnvironmentVariable("SPIL_STANDIN_USER_ID", "player-c");
            using (var game = GameSession.Start())
            {
                Singleton<GameController>.Instance.InitializeMultiplayerGameMode();
                RecordAndUpload(game, 50f);

                // The player's own waiting match is not offered back: a new match is recorded.
                FindMatch(game);
                Assert.Equal(MultiplayerStateType.None, Multiplayer.MultiplayerState);

                // Another player, with no matches of their own, joins it and races the 50 m recording.
                Environment.SetEnvironmentVariable("SPIL_STANDIN_USER_ID", "player-d");
                ListMatches(game);
                Assert.Empty(Multiplayer.Matches);
                FindMatch(game);
                Assert.Equal(MultiplayerStateType.PlayingMatch, Multiplayer.MultiplayerState);
                var own = Multiplayer.CurrentMatch.GetOwnPlayer();
                var other = Multiplayer.CurrentMatch.GetOtherPlayer(own);
                Assert.Equal(50f, other.Distance);

                Multiplayer.RegisterNewDistance(40f, -1f);
                Assert.Equal((0, 1, 1, 0), (own.Wins, own.Losses, other.Wins, other.Losses));

                // A retry of the round takes the lost 40 m back and counts the 70 m win.
                Multiplayer.RegisterNewDistance(70f, 40f);
                Assert.Equal((1, 0, 0, 1), (own.Wins, own.Losses, other.Wins, other.Losses));
                Assert.Equal(70f, own.Distance);

                // After the round the player records one for the other: the turn passes to them.
                Multiplayer.PrepareToRecordExistingMatch();
                Multiplayer.CreateNewRecordingForCurrentMatch(new MatchDataObject(new byte[] { 4 }, new[] { "Endless_2" }, new[] { 1 }), 30f);
                Assert.True(own.IsReady);
                Assert.False(other.IsReady);
            }
        }
    }
}
