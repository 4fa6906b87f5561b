/*
 * Spawns TileCount copies of a background segment under this object, one per frame, then sets the
 * skybox and gives the background camera its vertical limit. After that, each frame moves every
 * spawned tile relative to the camera so the tiles take turns covering the camera's view.
 */
using UnityEngine;
using System.Collections;

public class BackgroundController : MonoBehaviour
{
	[SerializeField]
	private BackgroundSegment BackgroundSegmentPrefab = null;
	[SerializeField] BackgroundCamera BackgroundCamera = null;
	[SerializeField] private Material Skybox = null;


	/// <summary>
	/// Sized in Awake from TileCount. Slots stay null until the staggered Start loop fills them.
	/// </summary>
	private BackgroundSegment[] BackgroundInstances;

	[SerializeField] private int TileCount = 3;



	private void Awake ()
	{
		BackgroundInstances = new BackgroundSegment[TileCount];
	}

	private IEnumerator Start()
	{
        yield return null;
		for(int i = 0; i < TileCount; i++)
		{
			BackgroundInstances[i] = Instantiate(BackgroundSegmentPrefab, transform, false);
            yield return null;
		}

		RenderSettings.skybox = Skybox;

		// The limit is read from the prefab, not an instance.
		BackgroundCamera.VerticalLimit = BackgroundSegmentPrefab.GroundCoord();
	}

	private void Update ()
	{
		for (var i = 0; i < TileCount; i++)
		{
			if(BackgroundInstances[i] == null)
				continue;
			BackgroundInstances[i].SetPosition(BackgroundCamera.transform.localPosition, TileCount, i);
		}
	}
}
