/*
 * Loads, unloads and switches scenes by name and reports back when a loaded scene is ready: a
 * loaded scene is ready once every SceneInitializer in it (registered through
 * OnSceneInitializeStarted from its Awake) reports IsInitialized. The coroutines run on a hidden
 * object that lives across scene loads. SwitchScenes unloads the listed scenes that are loaded,
 * loads the new ones additively, makes the first of them the active scene, waits until they are
 * ready and then calls back with the active scene's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class TSSceneManager
{
    private static readonly List<SceneInitializer> sceneInitializers = new List<SceneInitializer>();

    private static CoroutineHost host;

    private static CoroutineHost Host
    {
        get
        {
            if (host == null)
            {
                GameObject hostObject = new GameObject("TSSceneManager");
                hostObject.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(hostObject);
                host = hostObject.AddComponent<CoroutineHost>();
            }
            return host;
        }
    }

    public static void OnSceneInitializeStarted(SceneInitializer sceneInitializer)
    {
        sceneInitializers.RemoveAll(initializer => initializer == null);
        if (sceneInitializer != null && !sceneInitializers.Contains(sceneInitializer))
        {
            sceneInitializers.Add(sceneInitializer);
        }
    }

    public static bool IsActiveScene(string sceneName)
    {
        return SceneManager.GetActiveScene().name == sceneName;
    }

    public static bool HasSceneLoaded(string sceneName)
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name == sceneName && scene.isLoaded)
            {
                return true;
            }
        }
        return false;
    }

    public static void LoadScene(string sceneName, bool async, LoadSceneMode mode, Action onDone)
    {
        Host.StartCoroutine(LoadSceneRoutine(sceneName, async, mode, onDone));
    }

    public static void UnloadScene(string sceneName, bool async, Action onDone)
    {
        Host.StartCoroutine(UnloadSceneRoutine(sceneName, onDone));
    }

    /// <summary>
    /// showLoadingPopup has no popup to show in this project; while the switch runs,
    /// LoadSceneLoader.IsLoading is true either way.
    /// </summary>
    public static void SwitchScenes(string[] unloadScenes, string[] loadScenes, bool showLoadingPopup, Action<string> onSwitched)
    {
        LoadSceneLoader.IsLoading = true;
        LoadSceneLoader.IsLoadingFromOtherScene = true;
        Host.StartCoroutine(SwitchScenesRoutine(unloadScenes, loadScenes, onSwitched));
    }

    private static IEnumerator SwitchScenesRoutine(string[] unloadScenes, string[] loadScenes, Action<string> onSwitched)
    {
        if (unloadScenes != null)
        {
            for (int i = 0; i < unloadScenes.Length; i++)
            {
                yield return UnloadSceneRoutine(unloadScenes[i], null);
            }
        }

        string activeSceneName = SceneManager.GetActiveScene().name;
        List<string> loadedScenes = new List<string>();
        if (loadScenes != null)
        {
            for (int i = 0; i < loadScenes.Length; i++)
            {
                string sceneName = loadScenes[i];
                if (string.IsNullOrEmpty(sceneName))
                {
                    continue;
                }

                yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                loadedScenes.Add(sceneName);

                // The first scene of the list becomes active at once, because the objects in it
                // wait for that before they finish initializing.
                if (loadedScenes.Count == 1)
                {
                    Scene scene = SceneManager.GetSceneByName(sceneName);
                    if (scene.IsValid() && scene.isLoaded)
                    {
                        SceneManager.SetActiveScene(scene);
                        activeSceneName = sceneName;
                    }
                }
            }
        }

        for (int i = 0; i < loadedScenes.Count; i++)
        {
            yield return WaitForSceneInitializers(loadedScenes[i]);
        }

        LoadSceneLoader.IsLoading = false;

        if (onSwitched != null)
        {
            onSwitched(activeSceneName);
        }
    }

    private static IEnumerator LoadSceneRoutine(string sceneName, bool async, LoadSceneMode mode, Action onDone)
    {
        if (async)
        {
            yield return SceneManager.LoadSceneAsync(sceneName, mode);
        }
        else
        {
            // A scene loaded this way is in place from the next frame on.
            SceneManager.LoadScene(sceneName, mode);
            yield return null;
        }

        yield return WaitForSceneInitializers(sceneName);

        if (onDone != null)
        {
            onDone();
        }
    }

    private static IEnumerator UnloadSceneRoutine(string sceneName, Action onDone)
    {
        if (HasSceneLoaded(sceneName))
        {
            AsyncOperation unload = SceneManager.UnloadSceneAsync(sceneName);
            if (unload != null)
            {
                yield return unload;
            }
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    private static IEnumerator WaitForSceneInitializers(string sceneName)
    {
        while (true)
        {
            bool ready = true;
            sceneInitializers.RemoveAll(initializer => initializer == null);
            for (int i = 0; i < sceneInitializers.Count; i++)
            {
                SceneInitializer initializer = sceneInitializers[i];
                if (initializer.gameObject.scene.name == sceneName && !initializer.IsInitialized)
                {
                    ready = false;
                    break;
                }
            }

            if (ready)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Hidden object that runs the scene coroutines, so they go on while scenes unload.
    /// </summary>
    private sealed class CoroutineHost : MonoBehaviour
    {
    }
}
