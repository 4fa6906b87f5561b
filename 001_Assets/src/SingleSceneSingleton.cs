/*
 * Base of the components a scene holds once (LevelManager, TrackManager, PopupController ...).
 * Instance is null until the scene's object has run Awake, and is cleared again when that object
 * is destroyed, for example when its scene is unloaded. The newest object to call SetInstance wins.
 */
using UnityEngine;

public class SingleSceneSingleton<T> : MonoBehaviour where T : SingleSceneSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get { return instance; }
    }

    public static bool Exists
    {
        get { return instance != null; }
    }

    protected virtual void Awake()
    {
        SetInstance((T)this);
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    protected void SetInstance(T newInstance)
    {
        instance = newInstance;
    }
}
