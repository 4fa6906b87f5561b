/*
 * LaunchScene component that moves on to the main menu. It waits until URSingletonCreator has
 * created the singletons and loaded the data (it then sets IsWaitingToLoadNewScene to false),
 * loads the main menu through GameController.LoadMainMenuScene, and when that switch is done
 * unloads LaunchScene. IsDoneWithSplashScreens is true from then on.
 */
using System.Collections;
using UnityEngine;

public class SplashScreenShower : MonoBehaviour
{
    public static bool IsWaitingToLoadNewScene = true;

    public static bool IsDoneWithSplashScreens { get; private set; }

    private void Awake()
    {
        // A run starts here, so the flags of an earlier run in the same process are reset.
        IsWaitingToLoadNewScene = true;
        IsDoneWithSplashScreens = false;
        LoadSceneLoader.IsLoading = false;
        LoadSceneLoader.IsLoadingFromOtherScene = false;
    }

    private IEnumerator Start()
    {
        while (IsWaitingToLoadNewScene)
        {
            yield return null;
        }

        Singleton<GameController>.Instance.LoadMainMenuScene(true, false, false);

        while (LoadSceneLoader.IsLoading)
        {
            yield return null;
        }

        // This object goes with LaunchScene; the scene manager finishes the unload and the callback.
        TSSceneManager.UnloadScene(Constants.C_SCENE_LAUNCHSCENE, true, OnLaunchSceneUnloaded);
    }

    private static void OnLaunchSceneUnloaded()
    {
        IsDoneWithSplashScreens = true;
    }
}
