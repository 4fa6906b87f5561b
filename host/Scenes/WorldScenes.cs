// The 3D scenes: the menu's character and ride (CharacterRideInMenu), the world map
// (Level_selection and its worlds) and the race scenes with their backgrounds.
using UnityEngine;
using static SceneKit;

public static class WorldScenes
{
    public static void Register()
    {
        Engine.RegisterScene("CharacterRideInMenu", BuildCharacterRideInMenu);
        Engine.RegisterScene("Level_selection", () => Container("Level_selection"));
        for (int world = 1; world <= 3; world++)
        {
            string name = "Level_selection_world" + world;
            Engine.RegisterScene(name, () => Container(name));
        }
    }

    public static GameObject Container(string sceneName)
    {
        return Make<SceneContainerObject>(sceneName).Set("startingSceneName", sceneName).gameObject;
    }

    static void BuildCharacterRideInMenu()
    {
        var initializer = Make<SceneInitializer>("CharacterRideInMenuInitializer");
        initializer.SceneName = "CharacterRideInMenu";
        var container = Container("CharacterRideInMenu");
        Make<MenuCharacterRideInitialization>(null, container.transform)
            .Set("sceneInitializer", initializer)
            .Set("playerInstance", PlayerRig.Build(container.transform, true));
    }
}
