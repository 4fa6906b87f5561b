/*
 * Treats a scene as initialized only after one Update has run and every identifier passed to
 * WaitForCompletion has been cleared by Complete, registering itself with TSSceneManager on Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneInitializer : MonoBehaviour
{
    public string SceneName;

    /// <summary>
    /// Duplicates are skipped on add, so a single Complete clears an identifier however often it
    /// was awaited.
    /// </summary>
    List<string> objectsToWaitfor = new List<string>();
    bool didWaitFrame;

    public bool IsInitialized
    {
        get { return didWaitFrame && objectsToWaitfor.Count == 0; }
    }


    private void Awake()
    {
        TSSceneManager.OnSceneInitializeStarted(this);
    }


    // Update is called once per frame
    void Update()
    {
        // The first Update only sets the flag, so IsInitialized stays false through that frame
        // even with nothing awaited.
        if (!didWaitFrame)
        {
            didWaitFrame = true;
            return;
        }

        if (objectsToWaitfor.Count == 0)
        {
            // A later WaitForCompletion still makes IsInitialized false again.
            enabled = false;
        }
    }


    public void WaitForCompletion(string identifierToWaitFor)
    {
        if (!objectsToWaitfor.Contains(identifierToWaitFor))
        {
            objectsToWaitfor.Add(identifierToWaitFor);
        }
    }


    public void Complete(string identifierToWaitFor)
    {
        objectsToWaitfor.Remove(identifierToWaitFor);
    }
}
