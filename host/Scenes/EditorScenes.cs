// The level editor scene (LevelEditor): the level and track managers in editor mode, the editor
// camera and bounds, the player template for play-tests, and the editor GUI (the piece list and
// palette, the move and rotate handles, the test-complete and world-select screens) under the
// in-game navigation. Also the wiring the menu's level-creator screens need.
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneKit;
using Object = UnityEngine.Object;

public static class EditorScenes
{
    public static void Register()
    {
        Engine.RegisterScene("LevelEditor", BuildLevelEditor);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        MenuScenes.MainMenuBuilt += (navigation, mainMenu) =>
        {
            // One world-select screen for the creator tabs; each list's handler drives the creator
            // screen it sits on.
            var selectWorld = Make<SelectWorldViewController>("SelectWorldViewController", navigation);
            foreach (var screen in navigation.GetComponentsInChildren<LevelCreatorViewController>(true))
            {
                screen.Set("selectWorldViewController", selectWorld);
                var create = screen.GetComponent<LCCreateTableViewHandler>();
                if (create != null) create.Set("levelCreatorViewController", screen);
                var topRated = screen.GetComponent<LCTopRatedTableViewHandler>();
                if (topRated != null) topRated.Set("levelCreatorViewController", screen);
                var latest = screen.GetComponent<LCNewTableViewHandler>();
                if (latest != null) latest.Set("levelCreatorViewController", screen);
                // The lists' cells are prefabs: only their copies in the scroller show.
                foreach (Component list in new Component[] { create, topRated, latest })
                {
                    if (list != null) list.Get<Component>("cellPrefab").gameObject.SetActive(false);
                }
            }
        };
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The editor's popups (level saved, share warning, errors) come with it, as with the menu.
        if (scene.name == "LevelEditor" && !SceneManager.GetSceneByName("PopupScene").isLoaded)
        {
            SceneManager.LoadScene("PopupScene", LoadSceneMode.Additive);
        }
        // The user-created race scene's own track is the downloaded level (a level of the player's
        // own is set by the level manager itself).
        if (scene.name == "GameUserCreated")
        {
            foreach (var level in Object.FindObjectsOfType<LevelManager>())
            {
                if (level.gameObject.scene == scene)
                {
                    level.TrackNames = new[] { "ucl_downloaded" };
                    level.TrackFileLocation = TrackFileLocation.LocalFolder;
                }
            }
        }
    }

    static void BuildLevelEditor()
    {
        var initializer = Make<SceneInitializer>("LevelEditor");
        initializer.SceneName = "LevelEditor";
        if (EventSystem.current == null)
        {
            Make<EventSystem>();
        }
        var level = Make<LevelManager>("LevelManager");
        level.IsLevelEditor = true;
        // The scene's own track, replaced by the player's selection when loaded from the menu.
        level.TrackNames = new[] { "TEMPLATE" };
        level.CurrentLevelType = GameMode.UserCreated;
        level.Set("sceneInitializer", initializer);
        level.scoreManager = Make<ScoreManager>("ScoreManager");
        var tracks = Make<TrackManager>("TrackManager");
        // The main camera follows the camera it is set to (the editor's, then the player's).
        var mainCamera = Make<MainCamera>("MainCamera");
        mainCamera.tag = "MainCamera";
        mainCamera.Set("blendTransform", mainCamera.transform).Set("shakeTransform", new GameObject("Shake").transform);
        mainCamera.Get<Transform>("shakeTransform").SetParent(mainCamera.transform, false);
        Make<LevelEditorBounds>("LevelEditorBounds");
        var editorCamera = Make<LevelEditorCamera>("LevelEditorCamera");

        // The play-test player: a template the level manager instantiates, kept inactive.
        var player = PlayerRig.Build(null, false);
        player.gameObject.SetActive(false);
        level.PlayerPrefab = player;

        var navigation = Make<TSNavigationController>("IngameGUI", initializer);
        navigation.gameObject.AddComponent<Canvas>();
        var hud = Make<GameHUDViewController>("GameHUDViewController", navigation);
        navigation.rootViewController = hud;
        var editor = Make<LevelEditorViewController>("LevelEditorViewController", navigation);
        var selectWorld = Make<SelectWorldViewController>("SelectWorldViewController", navigation);
        hud.Set("pauseViewController", Make<PausedViewController>("PausedViewController", navigation))
            .Set("levelEditorViewController", editor)
            .Set("testCompleteViewController", Make<TestCompleteViewController>("TestCompleteViewController", navigation));

        // The editor screen: the input area over the track, the handles of the selected piece,
        // the piece list and palette, and its buttons.
        editor.EditorCamera = editorCamera.GetComponent<Camera>();
        editor.TutorialObjects = new GameObject[0];
        editor.InputArea = Make<LevelEditorInput>("LevelEditorInput", editor).Set("viewController", editor);
        var manipulator = Make<Manipulator>("Manipulator", editor);
        manipulator.MoveHandle = Make<MoveHandle>("MoveHandle", manipulator).Set("viewController", editor);
        manipulator.RotateHandle = Make<RotateHandle>("RotateHandle", manipulator).Set("viewController", editor).Set("Snap", 15f);
        manipulator.RotateHandle.CanvasGroup = manipulator.RotateHandle.gameObject.AddComponent<CanvasGroup>();
        editor.Manipulator = manipulator;
        editor.DeleteButton = Make<Button>("DeleteButton", editor).gameObject;
        editor.Set("selectWorldViewController", selectWorld);
        // The screen's buttons, as the scene wires them.
        editor.DeleteButton.GetComponent<Button>().onClick.AddListener(editor.OnDeletePieceButtonClick);
        Make<Button>("PlayTestButton", editor).onClick.AddListener(editor.OnPlayTestButtonClick);
        Make<Button>("SaveLevelButton", editor).onClick.AddListener(editor.OnSaveLevelButtonClick);
        Make<Button>("WorldSelectButton", editor).onClick.AddListener(editor.OnWorldSelectButtonClick);
        Make<Button>("ClearLevelButton", editor).onClick.AddListener(editor.OnClearLevelButtonClick);
        Make<Button>("BackButton", editor).onClick.AddListener(editor.OnBackButtonClick);

        // Prefabs the lists instantiate: active themselves, kept under an inactive holder.
        var templates = new GameObject("Templates");
        templates.transform.SetParent(editor.transform, false);
        templates.SetActive(false);
        var pieceList = Make<LevelEditorTableViewHandler>("PieceList", editor).Set("levelEditorViewController", editor);
        var cell = Make<LevelEditorTableViewCell>("PieceCell", templates.transform);
        pieceList.Set("cellPrefab", cell).Set("enhancedScroller", Make<EnhancedUI.EnhancedScroller.EnhancedScroller>("PieceScroller", pieceList));

        var palette = Make<PiecePalette>("PiecePalette", editor);
        var paletteButton = Make<PiecePaletteButton>("Palette Button", templates.transform);
        Make<Text>("Text", paletteButton);
        palette.ButtonPrefab = paletteButton;
        Make<SaveButton>("SaveButton", editor);
        Make<ClearButton>("ClearButton", editor);

        var levelEditor = Make<LevelEditor>("LevelEditor");
        levelEditor.Camera = editor.EditorCamera;
        levelEditor.InputArea = editor.InputArea;
        levelEditor.Manipulator = manipulator;
        levelEditor.Set("deleteButton", editor.DeleteButton.GetComponent<Button>());

        // The share reward's screens, under the navigation.
        var rewardScreen = Make<RewardViewController>("RewardViewController", navigation);
        Make<RewardManager>("RewardManager").Set("navigationController", navigation)
            .Set("rewardViewController", rewardScreen)
            .Set("levelUpViewController", Make<LevelUpViewController>("LevelUpViewController", navigation));
        Make<IngameBackgroundLoader>("IngameBackgroundLoader")
            .Set("sceneInitializer", initializer)
            .Set("LoadSceneMode", LoadSceneMode.Additive)
            .Set("startingSceneName", "LevelEditor");
        Make<UpdatableManager>("UpdatableManager");
        Engine.FillPlaceholders();
        // The HUD's time display: mm'ss.cc, one image a character.
        var timer = hud.Get<ImageNumberTimer>("imageGameTime");
        timer.timerNumbers = new NumberImage[8];
        for (int i = 0; i < timer.timerNumbers.Length; i++)
        {
            timer.timerNumbers[i] = Make<NumberImage>("Number" + i, timer);
        }
        timer.spriteNumbers = new ImageNumberTimer.SpriteNumber[10];
        for (int i = 0; i < timer.spriteNumbers.Length; i++)
        {
            timer.spriteNumbers[i] = new ImageNumberTimer.SpriteNumber { sprite = Resources.Load<Sprite>("Numbers/" + i) };
        }
        timer.quoteSprite = new ImageNumberTimer.SpriteNumber { sprite = Resources.Load<Sprite>("Numbers/quote") };
        timer.dotSprite = new ImageNumberTimer.SpriteNumber { sprite = Resources.Load<Sprite>("Numbers/dot") };
        // The endless start is for endless races only.
        Object.Destroy(tracks.Get<TrackPiece>("endlessStartPiece").gameObject);
        tracks.Set("endlessStartPiece", null);
        foreach (string panel in new[] { "rewardPanelOne", "rewardPanelTwo", "buttonSpinAgain" })
        {
            rewardScreen.Set(panel, RewardPanel(rewardScreen, panel));
        }
        // No ghost races beside a play-test.
        Object.Destroy(level.GhostPlayerPrefab.gameObject);
        level.GhostPlayerPrefab = null;
        // A palette button gets its piece when the palette makes it.
        Object.Destroy(paletteButton.Source.gameObject);
        paletteButton.Source = null;
        // No power-ups are offered in the editor's play-tests.
        Object.Destroy(hud.Get<PowerupViewController>("powerupViewController").gameObject);
        hud.Set("powerupViewController", null);
        // Chosen by the player at run time.
        editor.ActiveCell = null;
        MenuScenes.HideScreens(navigation);
    }

    /// A reward screen's panel (a nested serialized class): its object, value text and image.
    static object RewardPanel(RewardViewController screen, string name)
    {
        var type = typeof(RewardViewController).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
        object panel = System.Activator.CreateInstance(type, true);
        var root = Make<RectTransform>(name, screen);
        return panel.Set("parentGameObject", root.gameObject)
            .Set("textRewardValue", Make<Text>("TextRewardValue", root))
            .Set("imageReward", Make<Image>("ImageReward", root));
    }
}
