/*
 * Loads assets from Resources asynchronously, caches them by path and delivers them through
 * callbacks. Load calls back at once for a cached path, attaches to an in-flight request for the
 * same path, or starts a new LoadAsync. Update runs on this singleton each frame and polls pending
 * requests; when one finishes, it caches the asset and fires every queued callback. Unload only
 * drops the cache entry, optionally followed by an unused-asset sweep and a GC.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

public class ResourceLoader : Singleton<ResourceLoader>
{
	/// <summary>
	/// Finished loads keyed by path; a null asset from a load that found nothing is cached too.
	/// </summary>
	private Dictionary<string, Object> loadedResources = new Dictionary<string, Object> ();
	/// <summary>
	/// At most one entry per pending path, because Load joins an existing entry instead of adding a
	/// second one.
	/// </summary>
	private List<LoadObject> loadingObjects = new List<LoadObject> ();

	public const string PATH_PLAYER_CHARACTERS = "Player/Characters/";
	public const string PATH_PLAYER_RIDES = "Player/Rides/";

	public void UnloadAndLoad (string prefabToUnload, string prefabToLoad, Action<Object> loadedCallback)
	{
		Unload (prefabToUnload, false);
		Load (prefabToLoad, loadedCallback);
	}

	public void Load (string resourceLoadPath, Action<Object> loadedCallback)
	{
		// Cached paths call back synchronously inside Load, while new loads call back on a later
		// frame from Update.
		if (loadedResources.ContainsKey (resourceLoadPath)) {
			loadedCallback.Invoke (loadedResources [resourceLoadPath]);
			return;
		}

		for (int i = 0; i < loadingObjects.Count; i++) {
			LoadObject objectForIndex = loadingObjects [i];
			if (objectForIndex.identifier.Equals (resourceLoadPath)) {
				LoadObject loadObject = loadingObjects [i];
				// LoadObject is a struct, but callbacks is a reference, so adding through this
				// copy reaches the stored entry.
				loadObject.callbacks.Add (loadedCallback);
				return;
			}
		}

		ResourceRequest request = Resources.LoadAsync (resourceLoadPath);

		LoadObject wrapper = new LoadObject ();
		wrapper.identifier = resourceLoadPath;
		wrapper.resourceRequest = request;
		wrapper.callbacks = new List<Action<Object>>();
		wrapper.callbacks.Add (loadedCallback);

		loadingObjects.Add (wrapper);
	}

	public void Unload (string prefabToUnload, bool performGCCollect = false)
	{
		if (!loadedResources.ContainsKey (prefabToUnload)) {
			return;
		}

		// Removing the entry only drops this cache's reference; the asset stays in memory until
		// unused assets are unloaded.
		loadedResources.Remove (prefabToUnload);

		//prefab reference removed, try cleanup. call when a substantial amount of stuff unloaded
		//or when at transition to an empty scene
		if (performGCCollect) {
			Resources.UnloadUnusedAssets (); // garbage collect
			GC.Collect ();
		}
	}

	void Update ()
	{
		//check all active loads
		for (int i = 0; i < loadingObjects.Count; i++) {
			LoadObject loadObject = loadingObjects [i];
			// The asset is cached before the callbacks run, so a callback that loads the same path
			// again is answered from the cache.
			if (loadObject.resourceRequest.isDone) {
				Object toReturn = loadObject.resourceRequest.asset;

				if (loadedResources.ContainsKey (loadObject.identifier)) {
					loadedResources [loadObject.identifier] = toReturn;
				} else {
					loadedResources.Add (loadObject.identifier, toReturn);
				}

				for (int cbIndex = 0; cbIndex < loadObject.callbacks.Count; cbIndex++) {
					loadObject.callbacks [cbIndex].Invoke (toReturn);
				}
				// Decrementing i keeps the loop on the entry that slides into this slot after the
				// removal.
				loadingObjects.RemoveAt (i--);
			}
		}
	}


	/// <summary>
	/// Groups one pending request with every callback waiting on its path.
	/// </summary>
	struct LoadObject
	{
		public string identifier;
		public List<Action<Object>> callbacks;
		public ResourceRequest resourceRequest;
	}
}
