// The 3D scenes: the menu's character and ride (CharacterRideInMenu), the world map
// (Level_selection and its worlds) and the race scenes with their backgrounds.
using System;
using System.Reflection;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneKit;

public static class WorldScenes
{
    public const int LevelsPerWorld = 20;

    public static void Register()
    {
        Engine.RegisterScene("CharacterRideInMenu", BuildCharacterRideInMenu);
        Engine.RegisterScene("Level_selection", BuildLevelSelection);
        for (int world = 1; world <= 3; world++)
        {
            int w = world;
            Engine.RegisterScene("Level_selection_world" + w, () => BuildWorld(w));
            Engine.RegisterScene("GameBackground_World_" + w, () => BuildBackground("GameBackground_World_" + w));
            Engine.RegisterScene("GameBackground_World_" + w + "_lowend", () => BuildBackground("GameBackground_World_" + w + "_lowend"));
        }
        foreach (string race in new[] { "GameTest", "GameEndless", "GameUserCreated" })
        {
            string name = race;
            Engine.RegisterScene(name, () => BuildRace(name));
        }
        MenuScenes.MainMenuBuilt += (navigation, mainMenu) =>
        {
            // The world map finds the level popup's screen by this name.
            var levelSelection = mainMenu.Get<LevelSelectionViewController>("levelSelectionViewController");
            levelSelection.gameObject.AddComponent<SceneContainerObject>().Set("startingSceneName", "LevelSelectionViewController");
            // The world map's screens sit beside the main menu under the navigation, not inside another screen.
            var levelPopup = levelSelection.Get<LevelSelectViewController>("levelSelectViewController");
            levelSelection.transform.SetParent(navigation.transform, false);
            levelPopup.transform.SetParent(navigation.transform, false);
            // The early unlock's popups for diamonds are its own, shown over the popup (the world map is hidden).
            levelPopup.Set("earlyunlockPanel", Make<EarlyUnlockNextLevelViewPanel>("EarlyUnlockPanel", levelPopup)
                    .Set("instantBuyCurrencyView", StoreWiring.InstantBuyPopup(levelPopup))
                    .Set("storeIAPPopupView", Make<IAPStoreView>("IAPStoreView", levelPopup)))
                .Set("selectionViewController", mainMenu.Get<SelectionViewController>("selectionViewController"));
            levelSelection.Set("packIAPPopupView", Make<IAPPackView>("IAPPackView", levelSelection));
            // The popup's panel, with the level's top 5, a row of texts each.
            var panel = Make<LevelSelectViewPanel>("NormalPanel", levelPopup);
            levelPopup.Set("normalPanel", panel);
            panel.rankingGroup = TopFive(panel);
            // The world map's own limited-time offer buttons and their popups, in place of the placeholder.
            UnityEngine.Object.DestroyImmediate(levelSelection.Get<LimitedTimeOfferView>("timedPackView").gameObject);
            var offers = Make<LimitedTimeOfferView>("LimitedTimeOfferView", levelSelection);
            levelSelection.Set("timedPackView", offers.Set("packButtonView1", Make<IAPPackView>("PackOfferButton1", offers))
                .Set("packButtonView2", Make<IAPPackView>("PackOfferButton2", offers))
                .Set("storeButtonView", Make<IAPStoreView>("StoreOfferButton", offers))
                .Set("fallbackPackbuttonView", Make<IAPPackView>("FallbackPackButton", offers))
                .Set("packItemPopup", Make<IAPPackView>("PackOfferPopup", offers))
                .Set("storeItemPopup", Make<IAPStoreView>("StoreOfferPopup", offers)));
        };
    }

    /// Serialized groups of a screen's parts (nested classes): each object field of a group gets
    /// its own child object.
    public static void FillParts(Component screen, params string[] fields)
    {
        foreach (string name in fields)
        {
            FieldInfo field = null;
            for (Type t = screen.GetType(); field == null && t != null; t = t.BaseType)
            {
                field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
            object parts = Activator.CreateInstance(field.FieldType, true);
            var root = new GameObject(name, typeof(RectTransform));
            root.transform.SetParent(screen.transform, false);
            foreach (var part in field.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (part.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(part.FieldType))
                {
                    var child = new GameObject(part.Name, typeof(RectTransform));
                    child.transform.SetParent(root.transform, false);
                    part.SetValue(parts, part.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(part.FieldType));
                }
            }
            field.SetValue(screen, parts);
        }
    }

    public static GameObject Container(string sceneName)
    {
        return Make<SceneContainerObject>(sceneName).Set("startingSceneName", sceneName).gameObject;
    }

    /// A race's background: the camera that follows the race camera.
    static void BuildBackground(string sceneName)
    {
        var container = Container(sceneName);
        Make<BackgroundCamera>("BackgroundCamera", container.transform).gameObject.AddComponent<Camera>();
    }

    static void BuildCharacterRideInMenu()
    {
        var initializer = Make<SceneInitializer>("CharacterRideInMenuInitializer");
        initializer.SceneName = "CharacterRideInMenu";
        var container = Container("CharacterRideInMenu");
        // The menu player's camera is the menu scene's LevelManager's; its "Menu" track keeps it from racing.
        var level = Make<LevelManager>("LevelManager", container.transform);
        level.TrackNames = new[] { "Menu" };
        var camera = Make<MainCamera>("MainCamera", container.transform).gameObject;
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListenerUtil>();
        var player = PlayerRig.Build(container.transform, true);
        Make<MenuCharacterRideInitialization>(null, container.transform)
            .Set("sceneInitializer", initializer)
            .Set("playerInstance", player);
        // The pack preview's stage, shown while a pack is previewed: a player prefab (kept out of
        // the scene under an inactive holder) copied into its two places, which the preview fills in turn.
        var prefabHolder = new GameObject("PreviewPlayerPrefab");
        prefabHolder.SetActive(false);
        prefabHolder.transform.SetParent(container.transform, false);
        var preview = new GameObject("PreviewModeHandler");
        preview.SetActive(false);
        preview.transform.SetParent(container.transform, false);
        var places = new System.Collections.Generic.List<PreviewModeHandler.PreviewPlayerObject>();
        for (int i = 1; i <= 2; i++)
        {
            var place = new GameObject("PreviewPlayer" + i);
            place.transform.SetParent(preview.transform, false);
            places.Add(new PreviewModeHandler.PreviewPlayerObject { extraPreviewPlayerObj = place });
        }
        level.PreviewModeHandler = preview.AddComponent<PreviewModeHandler>().Set("menuPlayer", player)
            .Set("PlayerPrefab", PlayerRig.Build(prefabHolder.transform, true))
            .Set("previewPlayerInstances", places)
            .Set("originalCamera", camera.GetComponent<Camera>());
    }

    static void BuildLevelSelection()
    {
        var container = Container("Level_selection");
        Make<WorldController>("WorldController", container.transform);
        Make<WorldCamera>("WorldCamera", container.transform).gameObject.AddComponent<Camera>();
        Make<WorldAvatar>("WorldAvatar", container.transform);
    }

    /// The world's level nodes, named "Level N", linked left and right.
    static void BuildWorld(int world)
    {
        var container = Container("Level_selection_world" + world);
        var nodes = container.AddComponent<LevelNodesContainer>();
        WorldLevelNode previous = null;
        for (int i = 1; i <= LevelsPerWorld; i++)
        {
            var node = Make<WorldLevelNode>("Level " + ((world - 1) * LevelsPerWorld + i), container.transform);
            node.Neighbors = new WorldLevelNode[4];
            node.Set("SelectedScale", 1.2f)
                .Set("IndexText", Make<UnityEngine.UI.Text>("IndexText", node))
                .Set("StarsObject", Make<WorldLevelNodeStars>("Stars", node))
                .Set("LevelRequirement", Make<LevelRequirement>("LevelRequirement", node))
                .Set("GeometryObject", Make<WorldLevelNodeGeometry>("Geometry", node))
                .Set("NewLevelEffect", Make<GlowRingAnimation>("NewLevelEffect", node));
            if (previous != null)
            {
                node.Neighbors[0] = previous;
                previous.Neighbors[2] = node;
            }
            nodes.levelNodes.Add(node);
            previous = node;
        }
        Engine.FillPlaceholders();
        foreach (var node in nodes.levelNodes)
        {
            // Found at run time.
            node.Set("WorldController", null);
        }
    }

    /// A race scene: the level and track managers, the player and ghost templates, the camera and
    /// the HUD with its screens under the in-game navigation.
    static void BuildRace(string sceneName)
    {
        var initializer = Make<SceneInitializer>(sceneName);
        initializer.SceneName = sceneName;
        if (EventSystem.current == null)
        {
            Make<EventSystem>();
        }
        var level = Make<LevelManager>("LevelManager");
        // The scene's own track, replaced by the player's selection when loaded from the menu.
        level.TrackNames = new[] { "Level_1_1" };
        level.CurrentLevelType = sceneName == "GameEndless" ? GameMode.Multiplayer : sceneName == "GameUserCreated" ? GameMode.UserCreated : GameMode.Normal;
        level.Set("sceneInitializer", initializer);
        level.scoreManager = Make<ScoreManager>("ScoreManager");
        var tracks = Make<TrackManager>("TrackManager");
        var camera = Make<MainCamera>("MainCamera").gameObject;
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListenerUtil>();

        // Templates the level manager instantiates: kept inactive in the scene.
        var player = PlayerRig.Build(null, false);
        player.gameObject.SetActive(false);
        level.PlayerPrefab = player;
        var ghost = Make<GhostPlayer>("GhostPlayer");
        Make<GhostPlayerTrigger>("GhostPlayerTrigger", ghost).gameObject.AddComponent<BoxCollider>();
        // Its one death, played when the player touches it at the end of its recording: plain curves.
        ghost.Set("ghostDeathCurves", new System.Collections.Generic.List<GhostPlayer.DeathCurves>
        {
            new GhostPlayer.DeathCurves { posX = new AnimationCurve(), posY = new AnimationCurve(), posZ = new AnimationCurve() }
        });
        ghost.gameObject.SetActive(false);
        level.GhostPlayerPrefab = ghost;

        var navigation = Make<TSNavigationController>("IngameGUI", initializer);
        navigation.gameObject.AddComponent<Canvas>();
        var hud = Make<GameHUDViewController>("GameHUDViewController", navigation);
        navigation.rootViewController = hud;
        hud.Set("pauseViewController", Make<PausedViewController>("PausedViewController", navigation))
            .Set("gameOverViewController", Make<GameFailedViewController>("GameFailedViewController", navigation))
            .Set("outOfLivesViewController", Make<OutOfLivesViewController>("OutOfLivesViewController", navigation))
            .Set("gameOverNoLivesViewController", Make<GameOverNoLivesViewController>("GameOverNoLivesViewController", navigation))
            .Set("resultsNormalViewController", Make<ResultsViewController>("ResultsNormalViewController", navigation))
            .Set("resultsOtherViewController", Make<ResultsViewController>("ResultsOtherViewController", navigation))
            .Set("resultsMultiplayerViewController", Make<ResultsViewController>("ResultsMultiplayerViewController", navigation))
            .Set("resultsDailyChallengeViewController", Make<ResultsViewController>("ResultsDailyChallengeViewController", navigation))
            .Set("powerupViewController", Make<PowerupViewController>("PowerupViewController", navigation));
        var powerups = hud.Get<PowerupViewController>("powerupViewController");
        FillParts(powerups, "powerupOne", "powerupTwo", "powerupThree");
        // Each offer's buttons sit in its button container (hidden once bought) and call the screen with its index.
        string[] offers = { "powerupOne", "powerupTwo", "powerupThree" };
        for (int i = 0; i < offers.Length; i++)
        {
            int index = i;
            var offer = powerups.Get<PowerupViewController.PowerupContainer>(offers[i]);
            offer.buttonBuyUsingDiamonds.onClick.AddListener(() => powerups.OnBuyDiamondsButtonClicked(index));
            offer.buttonWatchVideo.onClick.AddListener(() => powerups.OnWatchVideoButtonClicked(index));
            foreach (var button in new[] { offer.buttonBuyUsingDiamonds, offer.buttonWatchVideo, offer.buttonOutOfDiamonds })
            {
                button.transform.SetParent(offer.buttonContainer.transform, false);
            }
            // Its sale text sits in its sale banner.
            offer.textDiscount.transform.SetParent(offer.objectDiscountBanner.transform, false);
        }
        // Its own popups for too few diamonds, shown over it.
        powerups.Set("instantBuyDiamondsView", StoreWiring.InstantBuyPopup(powerups))
            .Set("storeIAPPopupView", Make<IAPStoreView>("IAPStoreView", powerups));
        // The out-of-lives screen's too, for its refill by diamonds.
        var outOfLives = hud.Get<OutOfLivesViewController>("outOfLivesViewController");
        outOfLives.Set("instantBuyDiamondPopupView", StoreWiring.InstantBuyPopup(outOfLives))
            .Set("storeIAPPopupView", Make<IAPStoreView>("IAPStoreView", outOfLives));
        // The results screens go on to one chest screen beside them; each shows its own offer popups.
        var chest = Make<ChestResultViewController>("ChestResultViewController", navigation);
        // Their Rankings button pushes a navigation of its own, whose one screen shows a top 5.
        var rankings = Make<TSNavigationController>("RankingsNavigationController", navigation);
        var rankingsScreen = Make<RankingsDisplayViewController>("RankingsDisplayViewController", rankings);
        rankings.rootViewController = rankingsScreen;
        rankingsScreen.Set("rankingGroup", TopFive(rankingsScreen));
        foreach (var results in navigation.GetComponentsInChildren<ResultsViewController>(true))
        {
            results.Set("rankingsDisplayNavigationController", rankings)
                .Set("chestResultsViewController", chest)
                .Set("iapPackPopupPanel", Make<IAPPackView>("IAPPackPopupPanel", results))
                .Set("iapStoreitemPopupPanel", Make<IAPStoreView>("IAPStoreItemPopupPanel", results));
        }
        // The multiplayer results show the match's two players, own first, a panel each.
        var multiplayerResults = hud.Get<ResultsViewController>("resultsMultiplayerViewController");
        var playerPanels = new System.Collections.Generic.List<ResultsViewController.ResultsPlayerObject>();
        for (int i = 1; i <= 2; i++)
        {
            var panel = Make<RectTransform>("PlayerPanel" + i, multiplayerResults);
            playerPanels.Add(new ResultsViewController.ResultsPlayerObject
            {
                textPlayerName = Make<UnityEngine.UI.Text>("TextPlayerName", panel),
                textDistance = Make<UnityEngine.UI.Text>("TextDistance", panel),
                imagePlayerAvatar = Make<UnityEngine.UI.Image>("ImagePlayerAvatar", panel),
                imageRide = Make<UnityEngine.UI.Image>("ImageRide", panel),
                imageCharacter = Make<UnityEngine.UI.Image>("ImageCharacter", panel),
                textWinScore = Make<UnityEngine.UI.Text>("TextWinScore", panel),
                textLoseScore = Make<UnityEngine.UI.Text>("TextLoseScore", panel)
            });
        }
        multiplayerResults.Set("playerObjects", playerPanels);
        // The tutorial's guide steps shown over the race and its results; the power-ups' one beside
        // the screens, as the power-up screen asks for it before it first shows.
        MenuScenes.AddSteps(hud, "step_3", "step_4", "step_16");
        MenuScenes.AddSteps(navigation, "step_14");
        MenuScenes.AddSteps(hud.Get<ResultsViewController>("resultsNormalViewController"), "step_6");
        var timer = Make<ImageNumberTimer>("ImageGameTime", hud);
        timer.quoteSprite = new ImageNumberTimer.SpriteNumber { sprite = Resources.Load<Sprite>("quote") };
        timer.dotSprite = new ImageNumberTimer.SpriteNumber { sprite = Resources.Load<Sprite>("dot") };
        timer.spriteNumbers = new ImageNumberTimer.SpriteNumber[10];
        for (int i = 0; i < 10; i++)
        {
            timer.spriteNumbers[i] = new ImageNumberTimer.SpriteNumber { sprite = Resources.Load<Sprite>("number" + i) };
        }
        timer.timerNumbers = new NumberImage[8];
        for (int i = 0; i < 8; i++)
        {
            timer.timerNumbers[i] = Make<NumberImage>("Digit" + i, timer);
        }
        hud.Set("imageGameTime", timer);
        // The time and distance texts each sit in a panel the HUD shows or hides.
        hud.Set("textGameTime", Make<UnityEngine.UI.Text>("TextGameTime", Make<RectTransform>("TimePanel", hud)))
            .Set("textGameDistance", Make<UnityEngine.UI.Text>("TextGameDistance", Make<RectTransform>("DistancePanel", hud)));
        Make<UpdatableManager>("UpdatableManager");
        // The reward screens come over the race's screens on a navigation of their own, so that the
        // results under a level-up stay shown and go on with their flow and stars.
        var rewardNavigation = Make<TSNavigationController>("RewardGUI", initializer);
        rewardNavigation.gameObject.AddComponent<Canvas>();
        rewardNavigation.rootViewController = Make<TSViewController>("RewardRoot", rewardNavigation);
        RewardsWiring.WireScreens(Make<RewardManager>("RewardManager", navigation).Set("navigationController", rewardNavigation), rewardNavigation);
        Make<IngameBackgroundLoader>("IngameBackgroundLoader")
            .Set("sceneInitializer", initializer)
            .Set("LoadSceneMode", UnityEngine.SceneManagement.LoadSceneMode.Additive)
            .Set("startingSceneName", sceneName);
        Engine.FillPlaceholders();
        // Set at run time by the level editor's piece list, which a race has none of.
        UnityEngine.Object.Destroy(tracks.LevelEditorTableViewHandler.gameObject);
        tracks.LevelEditorTableViewHandler = null;
        // Loaded into the ghost at run time.
        ghost.CharInstance = null;
        ghost.RideInstance = null;
        MenuScenes.HideScreens(navigation);
        // The rankings' and the rewards' navigations stay, their screens hidden until pushed.
        rankings.gameObject.SetActive(true);
        rewardNavigation.gameObject.SetActive(true);
    }

    /// A top 5 of rows under the parent, each row a rank, a name and a score text.
    static VisualRankingGroup TopFive(Component parent)
    {
        var group = new VisualRankingGroup { ranksInGroup = new VisualRankingGroup.Rank[5] };
        for (int i = 0; i < 5; i++)
        {
            var row = Make<RectTransform>("Rank" + (i + 1), parent);
            group.ranksInGroup[i] = new VisualRankingGroup.Rank().Set("rankText", Make<UnityEngine.UI.Text>("TextRank", row))
                .Set("nameText", Make<UnityEngine.UI.Text>("TextName", row)).Set("scoreText", Make<UnityEngine.UI.Text>("TextScore", row));
        }
        return group;
    }
}
