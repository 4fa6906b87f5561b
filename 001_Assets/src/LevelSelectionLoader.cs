/*
 * Additively loads a serialized list of scenes one at a time. It then waits until the level
 * selection scene, the three world containers and the world controller are all present, and moves
 * the containers under that controller. An optional scene initializer is told to wait for each
 * scene and is marked complete from that scene's load callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectionLoader : MonoBehaviour
{
    [SerializeField]
    private List<string> SceneNames = new List<string>();

    [SerializeField]
    private SceneInitializer sceneInitializer;

    private bool waitingForSceneToLoad = false;

    private void Awake()
    {
        // Skips all loading while the tutorial state is below 3 and not NONE; any other state
        // starts the load coroutine.
        if (TutorialManager.TutorialState < 3 &&
            TutorialManager.TutorialState != TutorialState.NONE)
        {
            return;
        }

        StartCoroutine(LoadScenes());
    }

    private IEnumerator LoadScenes()
    {
        for (var i = 0; i < SceneNames.Count; i++)
        {
            var sceneToLoad = SceneNames[i];

            if (string.IsNullOrEmpty(sceneToLoad))
            {
                continue;
            }

            if (sceneInitializer != null)
            {
                // The key joins this object's name and the scene name; the load callback passes
                // the same key to Complete.
                sceneInitializer.WaitForCompletion(name + sceneToLoad);
            }

            // Waits for the previous load's callback to clear the flag, so at most one load from
            // this loop runs at a time.
            while (waitingForSceneToLoad)
            {
                yield return null;
            }

            waitingForSceneToLoad = true;

            TSSceneManager.LoadScene(sceneToLoad, true, LoadSceneMode.Additive, () =>
            {
                if (sceneInitializer != null)
                {
                    sceneInitializer.Complete(name + sceneToLoad);
                }

                waitingForSceneToLoad = false;
            });
        }

        // These waits have no timeout. Reparenting happens only after Level_selection is loaded,
        // LaunchScene is no longer loaded, the containers exist and the controller instance is
        // set.
        while (!TSSceneManager.HasSceneLoaded("Level_selection"))
        {
            yield return null;
        }

        while (TSSceneManager.HasSceneLoaded("LaunchScene"))
        {
            yield return null;
        }

        yield return null;

        while (!WorldController.HasWorldLevelselectionsLoaded())
        {
            yield return null;
        }

        while (SingleSceneSingleton<WorldController>.Instance == null)
        {
            yield return null;
        }

        SetParentOfWorldContainers();
    }

    private void SetParentOfWorldContainers()
    {
        if (SingleSceneSingleton<WorldController>.Instance == null)
        {
            return;
        }
        
        var world1 = SceneContainerObject.GetReference("Level_selection_world1");
        var world2 = SceneContainerObject.GetReference("Level_selection_world2");
        var world3 = SceneContainerObject.GetReference("Level_selection_world3");
        var containerParent = SingleSceneSingleton<WorldController>.Instance.transform;
        
        if (world1 != null)
        {
            world1.transform.SetParent(containerParent);
        }

        if (world2 != null)
        {
            world2.transform.SetParent(containerParent);
        }

        if (world3 != null)
        {
            world3.transform.SetParent(containerParent);
        }
    }
}
