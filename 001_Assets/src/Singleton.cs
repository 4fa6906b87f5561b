/*
 * Base of the game's global services. Instance is created on first use (a new GameObject named
 * after T carrying the component) or taken from an object of T already in the loaded scenes, and
 * lives across scene loads. Init only makes sure the instance exists. When the instance is
 * destroyed, the next use of Instance creates a new one.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so it is replaced here as well.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    // The object is created inactive so that the component's Awake, which runs on
                    // activation, already finds Instance set.
                    GameObject singletonObject = new GameObject(typeof(T).Name);
                    singletonObject.SetActive(false);
                    instance = singletonObject.AddComponent<T>();
                    DontDestroyOnLoad(singletonObject);
                    singletonObject.SetActive(true);
                }
                else if (instance.transform.parent == null)
                {
                    DontDestroyOnLoad(instance.gameObject);
                }
            }
            return instance;
        }
    }

    public static void Init()
    {
        if (Instance == null)
        {
            Debug.LogError("Singleton<" + typeof(T).Name + ">.Init: unable to create the instance");
        }
    }

    public virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
