// The MainMenu scene: the menu screens under one navigation controller, and the loader of the
// scenes it adds (PopupScene, CharacterRideInMenu and the world map).
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneKit;
using Object = UnityEngine.Object;

public static class MenuScenes
{
    public static readonly List<string> MenuSceneLoads = new List<string>
    {
        "PopupScene", "CharacterRideInMenu", "Level_selection",
        "Level_selection_world1", "Level_selection_world2", "Level_selection_world3"
    };

    public static void Register()
    {
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        MainMenuBuilt = null;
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

        var topRated = Make<LevelCreatorViewController>("LevelCreatorTopRatedViewController", navigation);
        topRated.gameObject.AddComponent<LCTopRatedTableViewHandler>();
        var latest = Make<LevelCreatorViewController>("LevelCreatorNewViewController", navigation);
        latest.gameObject.AddComponent<LCNewTableViewHandler>();
        var download = Make<DownloadLevelCreatorViewController>("LevelCreatorDownloadViewController", navigation);
        var create = Make<LevelCreatorViewController>("LevelCreatorCreateViewController", navigation);
        create.gameObject.AddComponent<LCCreateTableViewHandler>();
        var creators = new LevelCreatorViewController[] { topRated, latest, download, create };
        for (int i = 0; i < creators.Length; i++)
        {
            creators[i].levelCreatorType = (LevelCreatorViewController.LevelCreatorType)i;
            foreach (var target in new Component[] { mainMenu, creators[i] })
            {
                target.Set("levelCreatorTopRatedViewController", topRated)
                    .Set("levelCreatorNewViewController", latest)
                    .Set("levelCreatorDownloadViewController", download)
                    .Set("levelCreatorCreateViewController", create);
            }
        }
        mainMenu.Set("settingsViewController", Make<SettingsViewController>("SettingsViewController", navigation))
            .Set("missionsViewController", Make<MissionsViewController>("MissionsViewController", navigation))
            .Set("tutorialCharacterSelectViewController", Make<TutorialViewController>("TutorialViewController", navigation));

        Make<LevelSelectionLoader>().Set("SceneNames", new List<string>(MenuSceneLoads)).Set("sceneInitializer", initializer);
        Make<RewardManager>().Set("navigationController", navigation);
        Engine.FillPlaceholders();
        MainMenuBuilt?.Invoke(navigation, mainMenu);
        HideScreens(navigation);
    }

    /// A scene holds its screens inactive until they are pushed; the navigation's root stays shown.
    public static void HideScreens(TSNavigationController navigation)
    {
        Engine.FillPlaceholders();
        foreach (var screen in Object.FindObjectsOfType<TSBaseViewController>())
        {
            if (screen != navigation.rootViewController && screen != navigation)
            {
                screen.gameObject.SetActive(false);
            }
        }
    }
}
