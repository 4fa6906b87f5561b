// The MainMenu scene: the menu screens under one navigation controller, and the loader of the
// scenes it adds (PopupScene, CharacterRideInMenu and the world map).
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static SceneKit;
using Object = UnityEngine.Object;

public static class MenuScenes
{
    public static readonly List<string> MenuSceneLoads = new List<string>
    {
        "PopupScene", "CharacterRideInMenu", "Level_selection",
        "Level_selection_world1", "Level_selection_world2", "Level_selection_world3"
    };

    static bool popupsWithRaces;

    public static void Register()
    {
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        MainMenuBuilt = null;
        if (!popupsWithRaces)
        {
            // A race's popups (the pause screen's skip-tutorial question among them) come with it.
            popupsWithRaces = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if ((scene.name == "GameTest" || scene.name == "GameEndless" || scene.name == "GameUserCreated")
                    && !SceneManager.GetSceneByName("PopupScene").isLoaded)
                {
                    SceneManager.LoadScene("PopupScene", LoadSceneMode.Additive);
                }
            };
        }
    }

    /// Where the other areas wire what the main menu's screens need (run before the screens are hidden).
    public static event System.Action<TSNavigationController, MainMenuViewController> MainMenuBuilt;

    static void BuildMainMenu()
    {
        Make<EventSystem>();
        var initializer = Make<SceneInitializer>("MainMenu");
        initializer.SceneName = "MainMenu";
        var navigation = Make<TSNavigationController>("GUI", initializer);
        navigation.gameObject.AddComponent<Canvas>();
        var mainMenu = Make<MainMenuViewController>("MainMenuViewController", navigation);
        navigation.rootViewController = mainMenu;
        mainMenu.Set("sceneInitializer", initializer);
        // The stats bar (currencies, tickets and their refill) stands above the screens, shown with each.
        mainMenu.Set("playerStatsViewController", Make<PlayerStatsViewController>("PlayerStatsViewController", navigation)
            .Set("navController", navigation));

        var topRated = Make<LevelCreatorViewController>("LevelCreatorTopRatedViewController", navigation);
        topRated.gameObject.AddComponent<LCTopRatedTableViewHandler>();
        var latest = Make<LevelCreatorViewController>("LevelCreatorNewViewController", navigation);
        latest.gameObject.AddComponent<LCNewTableViewHandler>();
        var download = Make<DownloadLevelCreatorViewController>("LevelCreatorDownloadViewController", navigation);
        var create = Make<LevelCreatorViewController>("LevelCreatorCreateViewController", navigation);
        create.gameObject.AddComponent<LCCreateTableViewHandler>();
        var creators = new LevelCreatorViewController[] { topRated, latest, download, create };
        // One tab bar beside the creator screens, shown while one of them is.
        var tabs = Make<TabBarMenuHandler>("LevelCreatorTabBar", navigation);
        tabs.gameObject.SetActive(false);
        for (int i = 0; i < creators.Length; i++)
        {
            creators[i].levelCreatorType = (LevelCreatorViewController.LevelCreatorType)i;
            creators[i].Set("tabBarMenuHandler", tabs);
            foreach (var target in new Component[] { mainMenu, creators[i] })
            {
                target.Set("levelCreatorTopRatedViewController", topRated)
                    .Set("levelCreatorNewViewController", latest)
                    .Set("levelCreatorDownloadViewController", download)
                    .Set("levelCreatorCreateViewController", create);
            }
        }
        var settings = Make<SettingsViewController>("SettingsViewController", navigation);
        var tutorial = Make<TutorialViewController>("TutorialViewController", navigation)
            .Set("maleCharacterIdentifier", "CH_Boy")
            .Set("femaleCharacterIdentifier", "CH_Girl");
        mainMenu.Set("settingsViewController", settings)
            .Set("missionsViewController", Make<MissionsViewController>("MissionsViewController", navigation))
            .Set("tutorialCharacterSelectViewController", tutorial);
        Make<PlayerAudioSettingApplier>("PlayerAudioSettingApplier", initializer)
            .Set("musicAudioMixer", new UnityEngine.Audio.AudioMixer { name = "MusicMixer" })
            .Set("sfxAudioMixer", new UnityEngine.Audio.AudioMixer { name = "SfxMixer" });

        Make<LevelSelectionLoader>().Set("SceneNames", new List<string>(MenuSceneLoads)).Set("sceneInitializer", initializer);
        Make<RewardManager>().Set("navigationController", navigation);
        Engine.FillPlaceholders();
        WireSettings(settings);
        Make<UnityEngine.UI.Text>("TextMultiplayer", mainMenu).gameObject.AddComponent<TSLabelLocalization>().key = "menu_multiplayermode_btn";
        AddSteps(tutorial, "step_1", "step_2");
        var worldMap = mainMenu.Get<LevelSelectionViewController>("levelSelectionViewController");
        AddSteps(worldMap, "step_7");
        // The guides of the level popup and the ride screen sit beside the screens, registered before they first show.
        AddSteps(navigation, "step_8", "step_9", "step_10", "step_11", "step_12", "step_13");
        MainMenuBuilt?.Invoke(navigation, mainMenu);
        HideScreens(navigation);
    }

    /// The sliders, the control-scheme radio buttons and the restore button call the settings screen's handlers.
    static void WireSettings(SettingsViewController settings)
    {
        settings.Get<UnityEngine.UI.Button>("buttonRestorePurchases").onClick.AddListener(settings.OnRestorePurchasesButtonClick);
        settings.Get<UnityEngine.UI.Slider>("sliderMusic").onValueChanged.AddListener(settings.OnMusicVolumeSliderValueChanged);
        settings.Get<UnityEngine.UI.Slider>("sliderSoundFX").onValueChanged.AddListener(settings.OnSFXVolumeSliderValueChanged);
        var controls = settings.Get<TSRadioButtonGroup>("radioGroupControls");
        var group = controls.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
        foreach (string option in new[] { "ButtonsControl", "TiltControl" })
        {
            var radio = Make<UnityEngine.UI.Toggle>(option, controls).gameObject.AddComponent<TSRadioButton>();
            radio.toggle = radio.GetComponent<UnityEngine.UI.Toggle>();
            radio.toggle.group = group;
            radio.buttonGroup = controls;
            radio.toggle.onValueChanged.AddListener(radio.OnValueChanged);
            controls.radioButtons.Add(radio);
        }
    }

    /// The tutorial's guide steps shown over a screen, each under its identifier (the ShowStep key).
    public static void AddSteps(Component screen, params string[] identifiers)
    {
        foreach (string identifier in identifiers)
        {
            Make<TutorialStep>(identifier, screen).Set("identifier", identifier);
        }
    }

    /// A scene holds its screens inactive until they are pushed; the navigation's root and the stats
    /// bar stay shown.
    public static void HideScreens(TSNavigationController navigation)
    {
        Engine.FillPlaceholders();
        foreach (var screen in Object.FindObjectsOfType<TSBaseViewController>())
        {
            if (screen != navigation.rootViewController && screen != navigation && !(screen is PlayerStatsViewController))
            {
                screen.gameObject.SetActive(false);
            }
        }
    }
}
