// The level creator: the editor scene (place, move, rotate, delete, clear, save, world
// select, play-test, share) and the menu's creator lists (Create, New, Top rated, download by code).
using System.IO;
using System.Linq;
using FENRIREX;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Every fact opens its game with StartAfterTutorial in a using block. The facts that need the
/// level server open a TestServer the same way. Both are disposed when the fact ends, even after a
/// failed assert.
/// </summary>
public class EditorTests
{
    /// A player past the tutorial: a first start ends it and saves, the second start reads that.
    static GameSession StartAfterTutorial()
    {
        // The first session picks its own data folder; keeping its path lets the second session
        // load what the first one saved.
        string dataDir;
        using (var first = GameSession.Start())
        {
            dataDir = first.DataDir;
            // The tutorial is ended before the save, so the saved player data is the one the
            // second start reads as past the tutorial.
            TutorialManager.Instance.EndTutorial();
            GameController.Instance.SavePlayerData();
        }
        // The game's list of live pieces, as a new process starts with it.
        Piece.Blocks.Clear();
        var game = GameSession.Start(dataDir);
        // The day's login bonus, taken.
        game.Frames(30);
        // Waiting out the transition lets TopViewController be read as the settled screen, which
        // the bonus check below depends on.
        game.RunUntil(() => !Navigation("GUI").IsInTransition);
        // The bonus screen is optional: if another screen is on top, nothing is clicked.
        if (Navigation("GUI").TopViewController is DailyBonusViewController)
        {
            ((DailyBonusViewController)Navigation("GUI").TopViewController).OnContinueClick();
            // Callers get a menu with no transition running, as OpenCreateList and the direct
            // pushes of creator screens assume.
            game.RunUntil(() => !Navigation("GUI").IsInTransition);
        }
        return game;
    }

    /// Steps frames until the condition holds, giving the server stand-in real time to answer.
    static void AwaitServer(GameSession game, System.Func<bool> condition)
    {
        // The sleep sits inside the condition, so every frame checked also waits 5 ms; a condition
        // that never holds keeps stepping for as long as RunUntil lets it.
        game.RunUntil(() =>
        {
            System.Threading.Thread.Sleep(5);
            return condition();
        });
    }

    static TSNavigationController Navigation(string name)
    {
        // Looks up the navigation controller on the scene object of that name: "GUI" for the menu,
        // "IngameGUI" for the editor and race screens, and "RewardGUI" in the race scene.
        return GameObject.Find(name).GetComponent<TSNavigationController>();
    }

    static LevelCreatorViewController CreatorScreen(LevelCreatorViewController.LevelCreatorType type)
    {
        // Inactive children are searched too, so a creator screen is found before it is shown;
        // First throws if no screen has the given type.
        return Navigation("GUI").GetComponentsInChildren<LevelCreatorViewController>(true).First(v => v.levelCreatorType == type);
    }

    /// The main menu's level-creator button: the Create list, its cells once loaded.
    static LCCreateTableViewCell[] OpenCreateList(GameSession game)
    {
        // Taken before the button is clicked, so the Same check below proves the button pushed
        // this instance.
        var create = CreatorScreen(LevelCreatorViewController.LevelCreatorType.Create);
        ((MainMenuViewController)Navigation("GUI").rootViewController).OnOpenLevelCreatorButtonClick();
        game.RunUntil(() => !Navigation("GUI").IsInTransition);
        game.Frames(2);
        Assert.Same(create, Navigation("GUI").TopViewController);
        // Only active cells are kept, so the array holds the cells the list shows, in child order.
        return create.GetComponentsInChildren<LCCreateTableViewCell>().Where(c => c.active).ToArray();
    }

    static string CellFile(LCCreateTableViewCell cell)
    {
        // A null fileName marks the NEW cell, the one OpenNewTrackInEditor clicks and the Create
        // list fact expects after the track files.
        return cell.Get<LevelCreatorCellData>("cachedData").fileName;
    }

    /// The Create list's NEW cell, a world, and the editor scene with the template track.
    static void OpenNewTrackInEditor(GameSession game, int world)
    {
        var cells = OpenCreateList(game);
        Assert.False(Navigation("GUI").IsInTransition);
        // The NEW cell is the one with no file; First throws if the list has none.
        cells.First(c => CellFile(c) == null).OnCreateButtonClicked();
        game.RunUntil(() => !Navigation("GUI").IsInTransition);
        Assert.IsType<SelectWorldViewController>(Navigation("GUI").TopViewController);
        // The world index goes through HostCommands as a string, the same way the world select
        // inside the editor is driven.
        HostCommands.Send("SelectWorldViewController", "OnWorldClicked", world.ToString());
        // All four must hold together: the editor scene active, its IngameGUI present, the editor
        // screen on top and no transition running.
        game.RunUntil(() => SceneManager.GetActiveScene().name == "LevelEditor"
            && GameObject.Find("IngameGUI") != null
            && Navigation("IngameGUI").TopViewController is LevelEditorViewController
            && !Navigation("IngameGUI").IsInTransition);
        game.Frames(5);
    }

    static string[] LiveBlocks()
    {
        // Entries that compare equal to null, such as deleted pieces, are skipped. Names keep the
        // list's order, which the facts expect to begin with BB:Start then BB:Finish.
        return Piece.Blocks.Where(b => b != null).Select(b => b.name).ToArray();
    }

    static string[] SavedSources(GameSession game, string track)
    {
        // Reads Tracks/<track>.json under the session's data folder and returns each block's
        // Source in file order. These names lack the BB: prefix that live pieces carry, e.g.
        // Straight for BB:Straight.
        var json = JObject.Parse(File.ReadAllText(Path.Combine(game.DataDir, "Tracks", track + ".json")));
        return json["Blocks"].Select(b => (string)b["Source"]).ToArray();
    }

    [Fact]
    public void Pieces_placed_and_saved_in_the_editor_come_back_in_the_track_file_and_the_Create_list()
    {
        using (var game = StartAfterTutorial())
        {
            // World 2 is chosen so that both the player data and the saved file's World can be
            // checked against it.
            OpenNewTrackInEditor(game, 2);
            Assert.Equal(2, (int)GameController.PlayerData.selectedWorldIndex);
            Assert.Equal(new[] { "BB:Start", "BB:Finish" }, LiveBlocks());

            // A palette button places its piece where the camera looks.
            Assert.True(HostCommands.Tap("Palette Button"));
            Assert.Equal("BB:Straight", Piece.Selected.name);
            // The Vector2 casts drop z, so only the piece's x and y must match the camera's.
            Assert.Equal((Vector2)Camera.main.transform.position, (Vector2)Piece.Selected.transform.position);
            Assert.True(HostCommands.Tap("SaveLevelButton"));
            game.RunUntil(() => ShownPopup() == "PopupLevelSaved");
            // All popups are closed without an action before the file is read and the editor is
            // left.
            PopupUtil.CloseAll(false);

            // The first save of a new track is named local_1; the placed piece follows Start and
            // Finish in the saved order.
            Assert.Equal(new[] { "Start", "Finish", "Straight" }, SavedSources(game, "local_1"));
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(game.DataDir, "Tracks", "local_1.json")));
            Assert.Equal(2, (int)saved["World"]);

            Assert.True(HostCommands.Tap("BackButton"));
            game.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
            // The offer the menu shows on return is closed first.
            System.Func<PackPopupViewController> offer = () => Navigation("GUI").GetComponentsInChildren<PackPopupViewController>(true)
                .FirstOrDefault(p => p.Get<System.Action>("onClosed") != null);
            // Either the offer shows up or the creator screen is already on top; waiting for the
            // offer alone would not end when none is shown.
            game.RunUntil(() => offer() != null || Navigation("GUI").TopViewController is LevelCreatorViewController);
            if (offer() != null)
            {
                offer().Hide();
            }
            game.RunUntil(() => Navigation("GUI").TopViewController == CreatorScreen(LevelCreatorViewController.LevelCreatorType.Create));
            game.Frames(5);
            var cells = CreatorScreen(LevelCreatorViewController.LevelCreatorType.Create)
                .GetComponentsInChildren<LCCreateTableViewCell>().Where(c => c.active).ToArray();
            // The track just saved is listed in the first cell.
            Assert.Equal("local_1", CellFile(cells[0]));
        }
    }

    [Fact]
    public void A_new_track_saved_after_local_9_and_local_10_takes_the_next_number_and_overwrites_neither()
    {
        using (var game = StartAfterTutorial())
        {
            // Tracks is created in case the session has none yet; CreateDirectory does nothing
            // when the folder exists.
            string tracks = Path.Combine(game.DataDir, "Tracks");
            Directory.CreateDirectory(tracks);
            string level = "{\"trackVersion\":1,\"World\":1,\"Blocks\":[]}";
            File.WriteAllText(Path.Combine(tracks, "local_9.json"), level);
            // The next name follows the highest number, 10, so it is local_11. Taking the
            // text-sorted last name, local_9, plus one would give local_10 and overwrite that
            // file.
            File.WriteAllText(Path.Combine(tracks, "local_10.json"), level);

            OpenNewTrackInEditor(game, 1);
            Assert.True(HostCommands.Tap("SaveLevelButton"));
            game.RunUntil(() => ShownPopup() == "PopupLevelSaved");
            // local_10 must still hold the exact text written above.
            Assert.Equal(level, File.ReadAllText(Path.Combine(tracks, "local_10.json")));
            // Nothing was placed, so the new file holds only the template's Start and Finish.
            Assert.Equal(new[] { "Start", "Finish" }, SavedSources(game, "local_11"));
        }
    }

    [Fact]
    public void Editing_places_moves_rotates_deletes_and_clears_pieces_and_switches_the_world()
    {
        using (var game = StartAfterTutorial())
        {
            OpenNewTrackInEditor(game, 1);
            var editor = (LevelEditorViewController)Navigation("IngameGUI").TopViewController;
            var tracks = TrackManager.Instance;

            // A tap on an unlocked piece's cell, then on the track, places that piece there.
            var cell = editor.GetComponentsInChildren<LevelEditorTableViewCell>()
                .First(c => c.active && c.cachedPiece.isUnlocked && !c.cachedPiece.pieceRef.Persistent);
            // The cell picked above skips locked and Persistent pieces; clicking it makes it the
            // editor's ActiveCell.
            cell.OnCellClicked();
            Assert.Same(cell, editor.ActiveCell);
            Assert.True(HostCommands.Tap("LevelEditorInput"));
            Piece placed = Piece.Selected;
            // Live pieces are named BB: followed by the piece's name.
            Assert.Equal("BB:" + cell.cachedPiece.pieceRef.name, placed.name);
            // 3 is Start, Finish and the piece just placed.
            Assert.Equal(3, tracks.GetTotalBlocksUsed());
            // A second click on the active cell clears ActiveCell.
            cell.OnCellClicked();
            Assert.Null(editor.ActiveCell);

            // The placed piece stays selected.
            Assert.Same(placed, Piece.Selected);
            game.Frames(1);

            // Move: a drag of the move handle moves the selected piece and keeps its new place.
            Vector3 before = placed.transform.position;
            // These are screen points in pixels: the handle is dragged from (400, 300) to (300,
            // 250).
            Assert.True(HostCommands.Drag("MoveHandle", new Vector2(400, 300), new Vector2(300, 250)));
            Assert.NotEqual(before, placed.transform.position);
            // The piece's Data.Position must equal its local position after the move, not keep the
            // old one.
            Assert.Equal(placed.transform.localPosition, placed.Data.Position);

            // Rotate: a quarter turn around the handle, snapped.
            game.Frames(1);
            Vector2 pivot = HostCommands.Find("RotateHandle").transform.position;
            // The pointer sweeps from 100 pixels right of the handle to 100 pixels above it, a
            // quarter turn counterclockwise on screen. That must come out as z = 90 degrees, to 3
            // decimals.
            Assert.True(HostCommands.Drag("RotateHandle", pivot + new Vector2(100, 0), pivot + new Vector2(0, 100)));
            Assert.Equal(90f, placed.transform.rotation.eulerAngles.z, 3);
            Assert.Equal(placed.transform.localRotation, placed.Data.Rotation);

            // Delete: the selected piece goes; Start and Finish cannot be deleted.
            editor.OnDeletePieceButtonClick();
            game.Frames(1);
            // placed == null holds once the piece's object has been destroyed.
            Assert.True(placed == null);
            Assert.Equal(2, tracks.GetTotalBlocksUsed());
            // Start is selected directly so that the delete button is tried on a piece it must
            // refuse.
            Piece.Selected = Piece.Blocks.First(b => b != null && b.name == "BB:Start");
            editor.OnDeletePieceButtonClick();
            Assert.Contains("BB:Start", LiveBlocks());

            // Clear: every piece but Start and Finish goes; two kinds from the palette's first two buttons.
            Assert.True(HostCommands.Tap("Palette Button#1"));
            Assert.True(HostCommands.Tap("Palette Button#2"));
            // Skip(2) leaves out Start and Finish; the two taps must have placed two different
            // kinds.
            Assert.Equal(2, LiveBlocks().Skip(2).Distinct().Count());
            // 4 is Start, Finish and the two new pieces.
            Assert.Equal(4, tracks.GetTotalBlocksUsed());
            Assert.True(HostCommands.Tap("ClearLevelButton"));
            game.Frames(1);
            Assert.Equal(new[] { "BB:Start", "BB:Finish" }, LiveBlocks());
            Assert.Equal(2, tracks.GetTotalBlocksUsed());

            // A quick drag (one move) puts the Finish out of snap reach, its end 4 units above the
            // Start's beginning: it lets go of the Start it was joined to.
            var start = (TrackPiece)Piece.Blocks.First(b => b != null && b.name == "BB:Start");
            var finish = (TrackPiece)Piece.Blocks.First(b => b != null && b.name == "BB:Finish");
            // The Finish's Neighbors[0] and the Start's Neighbors[1] are the two sides of their
            // joint; both must be null after the drag.
            Assert.Same(start, finish.Neighbors[0]);
            Piece.Selected = finish;
            game.Frames(1);
            float depth = Camera.main.transform.position.z;
            // perPixel holds the world distance per screen pixel on each axis at the camera's
            // depth. The drag step below divides world distances of 20 and 4 by it to get pixel
            // offsets.
            Vector3 perPixel = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, depth)) - Camera.main.ScreenToWorldPoint(new Vector3(1, 1, depth));
            var pointer = new PointerEventData(EventSystem.current) { position = new Vector2(400, 300), pressPosition = new Vector2(400, 300) };
            GameObject handle = HostCommands.Find("MoveHandle");
            // The three events go straight to the handle through ExecuteEvents, bypassing
            // HostCommands.Drag, so exactly one drag event arrives between begin and end.
            ExecuteEvents.Execute(handle, pointer, ExecuteEvents.beginDragHandler);
            pointer.position += new Vector2(-20 / perPixel.x, 4 / perPixel.y);
            ExecuteEvents.Execute(handle, pointer, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(handle, pointer, ExecuteEvents.endDragHandler);
            // The Finish must end at x = -10 and y = 129, each within one decimal.
            Assert.Equal(-10f, finish.transform.position.x, 1);
            Assert.Equal(129f, finish.transform.position.y, 1);
            Assert.Null(finish.Neighbors[0]);
            // The Start's link to the Finish is cleared too, not only the Finish's.
            Assert.Null(start.Neighbors[1]);

            // World select: the background of the chosen world replaces the old one.
            Assert.True(SceneManager.GetSceneByName("GameBackground_World_1").isLoaded);
            Assert.True(HostCommands.Tap("WorldSelectButton"));
            game.RunUntil(() => Navigation("IngameGUI").TopViewController is SelectWorldViewController && !Navigation("IngameGUI").IsInTransition);
            Assert.True(HostCommands.Send("SelectWorldViewController", "OnWorldClicked", "3"));
            game.RunUntil(() => SceneManager.GetSceneByName("GameBackground_World_3").isLoaded);
            Assert.Equal(3, (int)GameController.PlayerData.selectedWorldIndex);
            // The old background is awaited apart from the new one, so its unload may finish
            // frames after the new scene loads.
            game.RunUntil(() => !SceneManager.GetSceneByName("GameBackground_World_1").isLoaded);
        }
    }

    static string ShownPopup()
    {
        // Reads PopupController's currentActivePopup and gives its identifier, or null when no
        // popup is active.
        var popup = PopupController.Instance.Get<PopupController.QueuedPopup>("currentActivePopup");
        return popup != null ? popup.identifier : null;
    }

    /// A level shared by another player, straight to the server.
    static string UploadLevel(TestServer server, string levelData)
    {
        using (var http = new System.Net.Http.HttpClient())
        {
            // The upload is credited to CreatorId "other-player", not the session's player, with
            // AppVersion "0".
            var body = new JObject { ["LevelData"] = levelData, ["CreatorId"] = "other-player", ["AppVersion"] = "0" }.ToString();
            // .Result blocks the test thread until the server replies; no game frames run
            // meanwhile.
            var reply = http.PostAsync(server.Url + "ucl/upload", new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/json")).Result;
            // The code is read from content.data of the reply; callers expect it to begin with
            // UCL_.
            return (string)JObject.Parse(reply.Content.ReadAsStringAsync().Result)["content"]["data"];
        }
    }

    [Fact]
    public void A_download_code_of_the_wrong_length_or_unknown_takes_its_popup_and_a_shared_code_downloads_the_level()
    {
        using (var server = TestServer.Start())
        {
            // World 3 and no blocks; the downloaded file must match this text exactly.
            string levelData = "{\"trackVersion\":1,\"World\":3,\"Blocks\":[]}";
            string code = UploadLevel(server, levelData);
            Assert.StartsWith("UCL_", code);
            using (var game = StartAfterTutorial())
            {
                var download = (DownloadLevelCreatorViewController)CreatorScreen(LevelCreatorViewController.LevelCreatorType.Download);
                // The download screen is pushed directly, with no menu button in between.
                Navigation("GUI").PushViewController(download, true);
                game.RunUntil(() => !Navigation("GUI").IsInTransition);
                // Downloads land under one fixed name, ucl_downloaded.json, whatever the code.
                string downloaded = Path.Combine(game.DataDir, "Tracks", "ucl_downloaded.json");

                // ABC has three characters against the eight of ZZZZ9999, and it draws
                // levelcreator_invalidkey rather than a not-found answer.
                download.Download_EnterCodeValueSubmitted("ABC");
                game.RunUntil(() => ShownPopup() != null);
                Assert.Equal("levelcreator_invalidkey", ShownPopup());
                PopupUtil.CloseAll(false);

                // ZZZZ9999 has an accepted length but no level on the server, so the answer is
                // levelcreator_levelnotfound and nothing is written.
                download.Download_EnterCodeValueSubmitted("ZZZZ9999");
                AwaitServer(game, () => ShownPopup() == "levelcreator_levelnotfound");
                Assert.False(File.Exists(downloaded));
                PopupUtil.CloseAll(false);

                // The player types the code without its UCL_ prefix; Substring(4) cuts those four
                // characters.
                download.Download_EnterCodeValueSubmitted(code.Substring(4));
                AwaitServer(game, () => Navigation("GUI").TopViewController is SelectionViewController);
                Assert.Equal(levelData, File.ReadAllText(downloaded));
                // The selected track name keeps the full code, prefix included.
                Assert.Equal(code, GameController.PlayerData.selectedLocalTrackName);
                Assert.Equal(NavigateToType.LevelCreator_Download, GameController.PlayerData.userCreatedSource);
            }
        }
    }

    /// The play-test button and the finish line reached: the test-complete screen.
    static void PlayTest(GameSession game)
    {
        Assert.True(HostCommands.Tap("PlayTestButton"));
        // Both must hold: the editor is in its test mode and the race has reached Playing.
        game.RunUntil(() => LevelManager.Instance.IsLevelEditorTesting && LevelManager.Instance.GameState == GameState.Playing);
        // Sends OnTriggerEnter to the FinishLine object with PhysicalPlayer as its argument, as
        // when the player crosses the line.
        Assert.True(HostCommands.Send("FinishLine", "OnTriggerEnter", "PhysicalPlayer"));
        game.RunUntil(() => Navigation("IngameGUI").TopViewController is TestCompleteViewController && !Navigation("IngameGUI").IsInTransition);
    }

    /// The test-complete screen's Share, its warning confirmed.
    static void Share(GameSession game)
    {
        ((TestCompleteViewController)Navigation("IngameGUI").TopViewController).OnShareButtonClick();
        game.RunUntil(() => ShownPopup() == "share_warning");
        // Hiding share_warning with the Yes action confirms the share.
        PopupUtil.Hide("share_warning", false, PopupViewController.PopupActionType.Yes);
    }

    [Fact]
    public void A_play_tested_level_is_shared_to_the_server_for_its_reward_under_its_code()
    {
        using (var server = TestServer.Start())
        using (var game = StartAfterTutorial())
        {
            OpenNewTrackInEditor(game, 1);
            // One tap on the first palette button adds a Straight, so the shared track holds three
            // pieces.
            HostCommands.Tap("Palette Button");
            PlayTest(game);
            // The experience before sharing, compared after the reward.
            int experience = GameController.PlayerData.Experience.data.experience;
            Share(game);
            AwaitServer(game, () => GameController.PlayerData.didShareAnyLevel);
            // Single throws unless exactly one UCL_ file exists; its name without .json is the
            // share code.
            string code = Path.GetFileNameWithoutExtension(Directory.GetFiles(Path.Combine(game.DataDir, "Tracks"), "UCL_*.json").Single());
            Assert.Equal(new[] { "Start", "Finish", "Straight" }, SavedSources(game, code));
            // After a successful share no local_1 file is left; the fact below, with a refused
            // share, finds local_1 still present.
            Assert.False(File.Exists(Path.Combine(game.DataDir, "Tracks", "local_1.json")));
            int reward = GameController.DataSheet.General.GetById("level_share_reward").rewardData.xpAmount;
            // The reward shown, the game goes back to the Create list.
            game.RunUntil(() => Navigation("IngameGUI").TopViewController is RewardViewController);
            // The loop runs up to 10 rounds of 60 frames and stops once the scene leaves
            // LevelEditor. Each round clicks OK on a reward screen found on top, so several reward
            // screens in a row are each closed by a later round.
            for (int i = 0; i < 10 && SceneManager.GetActiveScene().name == "LevelEditor"; i++)
            {
                game.Frames(60);
                var gui = GameObject.Find("IngameGUI");
                var screen = gui != null ? gui.GetComponent<TSNavigationController>().TopViewController as RewardViewController : null;
                if (screen != null) screen.OnOkButtonClick();
            }
            game.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
            Assert.Equal(NavigateToType.LevelCreator_Create, GameController.PlayerData.navigateToToken);
            // At least the reward must be gained; >= allows other experience gained on the way.
            Assert.True(GameController.PlayerData.Experience.data.experience >= experience + reward);
            using (var http = new System.Net.Http.HttpClient())
            {
                var reply = JObject.Parse(http.GetStringAsync(server.Url + "ucl/download?data=" + code).Result);
                // The server must return the same text as the local UCL_ file.
                Assert.Equal(File.ReadAllText(Path.Combine(game.DataDir, "Tracks", code + ".json")), (string)reply["content"]["data"]);
            }
        }
    }

    [Fact]
    public void A_level_with_more_pieces_than_allowed_is_not_shared_and_Edit_returns_to_the_editor()
    {
        using (var server = TestServer.Start())
        using (var game = StartAfterTutorial())
        {
            OpenNewTrackInEditor(game, 1);
            // maxPieces comes from the data sheet; the loop ends one past it, e.g. with 50 the
            // track holds 51 pieces.
            int max = GameController.DataSheet.UCLevelBounds.maxPieces;
            while (TrackManager.Instance.GetTotalBlocksUsed() <= max)
            {
                HostCommands.Tap("Palette Button");
            }
            PlayTest(game);
            Share(game);
            // A refused share shows error_generic, and no share flag, code file or removal of
            // local_1 follows.
            AwaitServer(game, () => ShownPopup() == "error_generic");
            Assert.False(GameController.PlayerData.didShareAnyLevel);
            Assert.Empty(Directory.GetFiles(Path.Combine(game.DataDir, "Tracks"), "UCL_*.json"));
            Assert.True(File.Exists(Path.Combine(game.DataDir, "Tracks", "local_1.json")));

            // Edit goes back to the editor, out of the play-test.
            PopupUtil.CloseAll(false);
            ((TestCompleteViewController)Navigation("IngameGUI").TopViewController).OnEditButtonClick();
            game.RunUntil(() => Navigation("IngameGUI").TopViewController is LevelEditorViewController && !Navigation("IngameGUI").IsInTransition);
            Assert.False(LevelManager.Instance.IsLevelEditorTesting);
            // The piece count is unchanged by the refused share and the play-test.
            Assert.Equal(max + 1, TrackManager.Instance.GetTotalBlocksUsed());
        }
    }

    [Fact]
    public void The_Create_list_shows_shared_then_local_tracks_and_deletes_one()
    {
        using (var game = StartAfterTutorial())
        {
            string tracks = Path.Combine(game.DataDir, "Tracks");
            Directory.CreateDirectory(tracks);
            string level = "{\"trackVersion\":1,\"World\":1,\"Blocks\":[]}";
            File.WriteAllText(Path.Combine(tracks, "local_1.json"), level);
            File.WriteAllText(Path.Combine(tracks, "UCL_ABCD1234.json"), level);
            // One shared, one local and one downloaded track; the downloaded one is not among the
            // first three cells.
            File.WriteAllText(Path.Combine(tracks, "ucl_downloaded.json"), level);

            var cells = OpenCreateList(game);
            // Shared first, local next, then the NEW cell, which has no file.
            Assert.Equal(new[] { "UCL_ABCD1234", "local_1", null }, cells.Take(3).Select(CellFile));
            // The shared cell's title shows the code without the UCL_ prefix.
            Assert.Equal("ABCD1234", cells[0].Get<UnityEngine.UI.Text>("textLevelName").text);

            // Deleting cells[1], local_1, removes its file.
            cells[1].OnDeleteButtonClicked();
            game.Frames(2);
            Assert.False(File.Exists(Path.Combine(tracks, "local_1.json")));
            // Read again after the delete: only the shared track and the NEW cell are expected
            // first.
            cells = CreatorScreen(LevelCreatorViewController.LevelCreatorType.Create)
                .GetComponentsInChildren<LCCreateTableViewCell>().Where(c => c.active).ToArray();
            Assert.Equal(new[] { "UCL_ABCD1234", null }, cells.Take(2).Select(CellFile));

            // The Top rated tab; its list not loaded (no server), a tap reaches no cell template.
            Assert.True(HostCommands.Send("LevelCreatorTabBar", "Select", "0"));
            game.RunUntil(() => !Navigation("GUI").IsInTransition);
            Assert.Same(CreatorScreen(LevelCreatorViewController.LevelCreatorType.TopRated), Navigation("GUI").TopViewController);
            Assert.False(HostCommands.Send("cellPrefab", "OnPlayButtonClicked", null));
        }
    }

    static string[] ListedCodes(GameSession game, LevelCreatorViewController screen, MonoBehaviour handler)
    {
        Navigation("GUI").PushViewController(screen, true);
        game.RunUntil(() => !Navigation("GUI").IsInTransition);
        // Waits on the handler's cellData until it holds at least two entries, the two uploads of
        // the calling fact.
        AwaitServer(game, () => handler.Get<System.Collections.Generic.List<LevelCreatorCellData>>("cellData").Count >= 2);
        // Codes are returned in the list's order.
        return handler.Get<System.Collections.Generic.List<LevelCreatorCellData>>("cellData").Select(c => c.code).ToArray();
    }

    [Fact]
    public void The_Top_rated_and_New_lists_show_the_shared_levels_and_a_listed_level_is_downloaded_to_play()
    {
        using (var server = TestServer.Start())
        {
            // Two uploads with different data, first before second.
            string first = UploadLevel(server, "{\"Blocks\":[1]}");
            string second = UploadLevel(server, "{\"Blocks\":[2]}");
            using (var game = StartAfterTutorial())
            {
                var topRated = CreatorScreen(LevelCreatorViewController.LevelCreatorType.TopRated);
                // The OrderBy puts the result in the order first, second. Top rated is therefore
                // checked for holding exactly these two codes, but not for their order.
                Assert.Equal(new[] { first, second }, ListedCodes(game, topRated, topRated.GetComponent<LCTopRatedTableViewHandler>()).OrderBy(c => c == first ? 0 : 1));
                // Popped without animation, then the transition is awaited before the New screen
                // is pushed.
                Navigation("GUI").PopViewController(false);
                game.RunUntil(() => !Navigation("GUI").IsInTransition);

                var latest = CreatorScreen(LevelCreatorViewController.LevelCreatorType.New);
                var handler = latest.GetComponent<LCNewTableViewHandler>();
                // The New list is checked for order: the later upload comes first.
                Assert.Equal(new[] { second, first }, ListedCodes(game, latest, handler));

                // Playing a listed level downloads it by code, as the download screen does.
                handler.OnPlayTrackClicked(second);
                AwaitServer(game, () => Navigation("GUI").TopViewController is SelectionViewController);
                Assert.Equal("{\"Blocks\":[2]}", File.ReadAllText(Path.Combine(game.DataDir, "Tracks", "ucl_downloaded.json")));
                Assert.Equal(second, GameController.PlayerData.selectedLocalTrackName);
                // The source records that the level came from the New list.
                Assert.Equal(NavigateToType.LevelCreator_New, GameController.PlayerData.userCreatedSource);
            }
        }
    }

    [Fact]
    public void A_downloaded_level_is_raced_for_a_ticket_and_rated_on_the_server()
    {
        using (var server = TestServer.Start())
        {
            // The uploaded level is the game's TEMPLATE.json track from the test output's
            // Resources folder, so the race has a real Finish.
            string code = UploadLevel(server, File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Track Data", "Tracks", "TEMPLATE.json")));
            string token;
            using (var http = new System.Net.Http.HttpClient())
            {
                var body = new System.Net.Http.StringContent("{\"access_token\":\"rater\"}", System.Text.Encoding.UTF8, "application/json");
                // A server login with access_token "rater" yields the LoginToken that the rating
                // is sent under.
                token = (string)JObject.Parse(http.PostAsync(server.Url + "login", body).Result.Content.ReadAsStringAsync().Result)["content"]["LoginToken"];
            }
            using (var game = StartAfterTutorial())
            {
                // A player signed in before.
                GameController.PlayerData.LoginToken = token;
                // Tickets before the race, to check that starting it costs one.
                int tickets = GameController.PlayerData.Currencies.currencyData.ticketAmount;
                var download = (DownloadLevelCreatorViewController)CreatorScreen(LevelCreatorViewController.LevelCreatorType.Download);
                Navigation("GUI").PushViewController(download, true);
                game.RunUntil(() => !Navigation("GUI").IsInTransition);
                download.Download_EnterCodeValueSubmitted(code.Substring(4));
                // The selection screen must be settled before its start controller is used.
                AwaitServer(game, () => Navigation("GUI").TopViewController is SelectionViewController && !Navigation("GUI").IsInTransition);

                Navigation("GUI").TopViewController.GetComponentInChildren<SelectionStartController>().OnStartLevelButtonClicked(false, true, true);
                game.RunUntil(() => SceneManager.GetActiveScene().name == "GameUserCreated" && LevelManager.Instance != null
                    && LevelManager.Instance.GameState == GameState.Playing);
                // Exactly one ticket is spent to race a downloaded level.
                Assert.Equal(tickets - 1, (int)GameController.PlayerData.Currencies.currencyData.ticketAmount);
                Assert.Contains("BB:Finish", LiveBlocks());
                // A piece's parts are no pieces of their own (a track saved later would hold them).
                Assert.DoesNotContain(Piece.Blocks, b => b != null && b.transform.parent != null && b.transform.parent.GetComponentInParent<Piece>() != null);

                Assert.True(HostCommands.Send("FinishLine", "OnTriggerEnter", "PhysicalPlayer"));
                // Each round clicks OK on whatever reward screen RewardGUI shows, then checks for
                // the settled results screen.
                game.RunUntil(() =>
                {
                    // The finish's achievement screen first.
                    (Navigation("RewardGUI").TopViewController as RewardViewController)?.OnOkButtonClick();
                    return Navigation("IngameGUI").TopViewController is ResultsViewController && !Navigation("IngameGUI").IsInTransition;
                });
                ((ResultsViewController)Navigation("IngameGUI").TopViewController).OnRateUpButtonClick();
                // Waiting for either log line lets a failed rating end the wait, so the next
                // assert can report it.
                AwaitServer(game, () => game.Log.Any(l => l.Contains("Rate success") || l.Contains("Failed to rate")));
                Assert.Contains(game.Log, l => l.Contains("Rate success"));
                using (var http = new System.Net.Http.HttpClient())
                {
                    var reply = JObject.Parse(http.GetStringAsync(server.Url + "ucl/download?data=" + code).Result);
                    // One rate-up from one player leaves a RatingScore of 1.
                    Assert.Equal(1, (int)reply["content"]["uclViewData"]["RatingScore"]);
                }
            }
        }
    }
}
