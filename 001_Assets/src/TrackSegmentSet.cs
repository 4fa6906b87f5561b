/*
 * Asset mapping each start and end knot-type pair to a segment with per-material render meshes, a
 * collider mesh and fixture prefabs.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "Uphill Rush/Track Segment Set", fileName = "Track Segment Set")]
public class TrackSegmentSet : ScriptableObject
{
	public string Name;
	public Material[] Materials;
	public float SegmentLength = 2.5f;
	public TrackSegment[] Segments;

	public static Mesh EmptyMesh;
	public void OnEnable()
	{
		EmptyMesh = new Mesh();
	}

	public TrackSegment GetSegment(KnotType start, KnotType end)
	{
		// Flat array indexed start × 4 + end: start 1, end 2 reads entry 6.
		int segmentIndex = (int)end + (int)start * 4;
		if (Segments[segmentIndex] != null)
		{
			return Segments[segmentIndex];
		}
		return null;
	}
}

[Serializable]
public class TrackSegment
{
	public Mesh ColliderMesh;
	public Mesh[] SubMeshes;
	public Fixture[] Fixtures;

	/// <summary>
	/// The default −1 returns the collider mesh; any other value returns the render submesh for
	/// that material.
	/// </summary>
	public Mesh GetMesh(int materialID = -1)
	{
		if (materialID != -1)
			return SubMeshes[materialID];
		else
			return ColliderMesh;
	}
}
