/*
 * Keeps one UGUIUtil object that persists across scenes, either found in the scene or created when
 * first needed, and passes focus changes to the EventSystem only while that object can be
 * obtained; the two selection checks read EventSystem.current directly and never use it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENRIREX
{
	public class UGUIUtil : MonoBehaviour
	{
		private static object _lock = new object();
		private static UGUIUtil instance;
		private static bool applicationIsQuitting = false;

		private static UGUIUtil Instance
		{
			get
			{
				// OnApplicationQuit sets this flag, so lookups during shutdown return null.
				if (applicationIsQuitting)
				{
					return null;
				}

				lock (_lock)
				{
					if (instance == null)
					{
						instance = (UGUIUtil)FindObjectOfType(typeof(UGUIUtil));

						// If there are duplicates, the error is logged and the first instance
						// found is still returned.
						if (FindObjectsOfType(typeof(UGUIUtil)).Length > 1)
						{
							FENRIREXDebug.LogError("[Singleton] Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it.");
							return instance;
						}

						if (instance == null)
						{
							// If none exists in the scene, a new object is built, named, kept
							// across scene loads and sent OnSingletonInstantiated, which needs no
							// receiver.
							GameObject singleton = new GameObject();
							instance = singleton.AddComponent<UGUIUtil>();
							singleton.name = "(singleton) " + typeof(UGUIUtil).ToString();

							DontDestroyOnLoad(singleton);
							singleton.SendMessage("OnSingletonInstantiated", SendMessageOptions.DontRequireReceiver);
						}
					}

					return instance;
				}
			}
		}

		public virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		private void OnApplicationQuit()
		{
			applicationIsQuitting = true;
		}

		public static void SetSelectedGameObject(GameObject newSelection)
		{
			if(Instance == null)
			{ 
				// Singleton was not created, possibly due to the Singleton Instance getting null because the application is quitting
				return;
			}

			if (EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(newSelection);
			}
		}
		
		public static bool IsAnythingSelected()
		{
			return EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null;
		}
		
		public static bool IsSelected(GameObject gameObject)
		{
			// Passing null returns true when an EventSystem exists but nothing is selected.
			return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
		}
	}
}
