// One builder per scene name that the game loads: each makes the scene's root objects and the few
// references that types alone can't tell.
using UnityEngine;
using UnityEngine.EventSystems;

public static class SceneBuilders
{
    public static void RegisterAll()
    {
        Engine.RegisterScene("LaunchScene", () =>
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("URSingletonCreator", typeof(URSingletonCreator));
            new GameObject("SplashScreenShower", typeof(SplashScreenShower));
        });
        MenuScenes.Register();
        WorldScenes.Register();
        PopupScenes.Register();
        EditorScenes.Register();
        StoreWiring.Register();
        OnlineWiring.Register();
        MultiplayerWiring.Register();
        RewardsWiring.Register();
    }
}
