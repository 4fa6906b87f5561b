/*
 * Asset that holds track segments and finds one by the knot types at its two ends.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Uphill Rush/Track Segment Set 2", fileName = "Track Segment Set 2")]
public class TrackSegmentSet2 : ScriptableObject
{
    public static Mesh EmptyMesh;

    public string Name;
    public Material[] Materials;
    public TrackSegment[] Segments;
    public float SegmentLength = 2.5f;

    public void OnEnable()
    {
        EmptyMesh = new Mesh();
    }

    public TrackSegment GetSegment(KnotType start, KnotType end)
    {
        // Segments is read as a flat table with four entries per start type: start 1, end 2 gives
        // index 6.
        int index = (int)end + (int)start * 4;

        if (Segments[index] != null)
            return Segments[index];

        return null;
    }
}
