/*
 * A repeating background tile. Its Start and End markers define one tile length, and SetPosition
 * snaps the tile to the whole-tile slot that its offset owns nearest the camera.
 */
using UnityEngine;

public class BackgroundSegment : MonoBehaviour
{
	[SerializeField] Transform Start = null;
	[SerializeField] Transform End = null;
	[SerializeField] Transform TrackSpaceOrigin = null;
	[SerializeField] GameObject StaticObjectsContainer = null;

	public float GroundCoord()
	{
		// This is the height of Start above the track-space origin, measured in local coordinates.
		return Start.localPosition.y - TrackSpaceOrigin.localPosition.y;
	}

	private void Awake()
	{
		StaticBatchingUtility.Combine(StaticObjectsContainer);
	}

	public void SetPosition (Vector3 cameraPosition, int tileCount, int offset)
	{
		var length = End.localPosition.x - Start.localPosition.x;
		var cameraPositionInSpace = cameraPosition - (Start.localPosition - TrackSpaceOrigin.localPosition);

		// how far the camera is from origin, normalized in tile units
		var normalizedDistance = (cameraPositionInSpace.x / length - .5f + offset) / tileCount + .5f;
		// Each tile only takes slot indices k*tileCount - offset. For example, with length 10,
		// tileCount 3, offset 1 and camera x 25, the value is (2.5 - .5 + 1) / 3 + .5 = 1.5, which
		// floors to 1, giving slot 1*3 - 1 = 2. That slot spans 20 to 30 and contains the camera.
		SetPosition(Mathf.FloorToInt(normalizedDistance) * tileCount - offset);
	}

	public void SetPosition(int index)
	{
		// The slot index is scaled by the full Start-to-End vector, so the tile also shifts in y
		// and z if the markers differ there.
		var pos = (End.localPosition - Start.localPosition) * index - TrackSpaceOrigin.localPosition;

		if (transform.localPosition != pos) transform.localPosition = pos;
	}
}
