/*
 * Converts between the in-memory Track and the version 0 JSON layout, which keeps each block's
 * full 3D position, rotation quaternion and scale. On save, TrackToJsonTrack first resets a static
 * map and counter. It then replaces each block's string ID and neighbour IDs with small integers
 * through ConvertIdToInt. On load, JsonTrackToTrack turns those integers back into decimal
 * strings. Because the map is static and reset on every save, integer IDs match up only within one
 * call. A world index of 0 is stored and loaded as 1.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonTrack
{
    public int trackVersion;
    public int World;

    /// <summary>
    /// Serialized block records; N holds neighbour indexes in the same numbering as ID, with -1 for
    /// an empty slot.
    /// </summary>
    public B[] Blocks;

    [Serializable]
    public struct B
    {
        public int ID;
        public int[] N;
        public string Source;
        public Vector3 P;
        public Quaternion R;
        public Vector3 S;
    }

    public Vector3 Offset;
    public Vector3 Orientation;
}


public class TrackConverter
{
    /// <summary>
    /// Maps each string ID to the integer it was first given during the current TrackToJsonTrack
    /// call.
    /// </summary>
    private static System.Collections.Generic.Dictionary<String, Int32> existingReplacements = new System.Collections.Generic.Dictionary<String, Int32>();
    private static Int32 pieceCounter = 0;

    public static JsonTrack TrackToJsonTrack(Track original)
    {
        existingReplacements.Clear();
        pieceCounter = 0;

        JsonTrack converted = new JsonTrack();
        converted.trackVersion = 0;

        converted.World = original.WorldIndex;
        if (converted.World == 0)
        {
            converted.World = 1;
        }

        converted.Offset = original.Offset;
        converted.Orientation = original.Orientation;
        converted.Blocks = new JsonTrack.B[original.Blocks.Count];

        for (Int32 i = 0; i < original.Blocks.Count; i++)
        {
            // Example: take blocks with IDs a and b, where a has neighbours empty and b. Block a
            // becomes 0 with N = [-1, 1] and block b becomes 1, so the links survive although the
            // strings change.
            Int32 id = ConvertIdToInt(original.Blocks[i].ID);

            String[] originalNeighbours = original.Blocks[i].Neighbors;
            Int32[] newNeighbours = new Int32[originalNeighbours.Length];
            for (Int32 j = 0; j < originalNeighbours.Length; j++)
            {
                newNeighbours[j] = ConvertIdToInt(originalNeighbours[j]);
            }

            converted.Blocks[i] = new JsonTrack.B
            {
                ID = id,
                N = newNeighbours,
                Source = original.Blocks[i].Source,
                P = original.Blocks[i].Position,
                R = original.Blocks[i].Rotation,
                S = original.Blocks[i].Scale
            };
        }

        return converted;
    }

    public static Track JsonTrackToTrack(JsonTrack original)
    {
        Track converted = new Track();

        converted.WorldIndex = original.World;
        if (converted.WorldIndex == 0)
        {
            converted.WorldIndex = 1;
        }

        converted.Offset = original.Offset;
        converted.Orientation = original.Orientation;
        converted.Blocks = new System.Collections.Generic.List<PieceData>(original.Blocks.Length);

        for (Int32 i = 0; i < original.Blocks.Length; i++)
        {
            String id = ConvertIntToId(original.Blocks[i].ID);

            Int32[] originalNeighbours = original.Blocks[i].N;
            String[] neighbours2 = new String[originalNeighbours.Length];
            for (Int32 j = 0; j < originalNeighbours.Length; j++)
            {
                neighbours2[j] = ConvertIntToId(originalNeighbours[j]);
            }

            converted.Blocks.Add(new PieceData
            {
                ID = id,
                Neighbors = neighbours2,
                Source = original.Blocks[i].Source,
                Position = original.Blocks[i].P,
                Rotation = original.Blocks[i].R,
                Scale = original.Blocks[i].S
            });
        }

        return converted;
    }

    private static Int32 ConvertIdToInt(String neighbor)
    {
        if (String.IsNullOrEmpty(neighbor))
        {
            return -1;
        }

        if (!existingReplacements.ContainsKey(neighbor))
        {
            existingReplacements.Add(neighbor, pieceCounter);
            pieceCounter++;
        }

        return existingReplacements[neighbor];
    }

    private static String ConvertIntToId(Int32 value)
    {
        if (value == -1)
        {
            return String.Empty;
        }

        return value.ToString();
    }
}
