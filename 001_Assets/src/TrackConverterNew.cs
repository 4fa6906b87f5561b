/*
 * Defines the version 1 track layout and converts between it and Track. JsonTrackVersion holds
 * just the version number, read before a layout is chosen. TrackDataContainer indexes a set of
 * version 1 tracks by level file name. Conversion works like the version 0 converter: string IDs
 * become sequential integers through a static map reset at the start of each save, and integers
 * become decimal strings on load. Only x and y of the position and the z rotation angle are kept.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonTrackVersion
{
    public int trackVersion;
}

[Serializable]
public class JsonTrackNew
{
    /// <summary>
    /// The initializer marks new objects as version 1, and TrackToJsonTrack sets it again.
    /// </summary>
    public Int32 trackVersion = 1;
    public int World;

    public B[] Blocks;

    [Serializable]
    public struct B
    {
        public int ID;
        public int[] N;
        public string Source;
        public Vector2 P; // Position
        public float R; // z rotation value
    }

    public Vector3 Offset;
    public Vector3 Orientation;
}


public class TrackConverterNew
{
    private static System.Collections.Generic.Dictionary<String, Int32> existingReplacements = new System.Collections.Generic.Dictionary<String, Int32>();
    private static Int32 pieceCounter = 0;

    public static JsonTrackNew TrackToJsonTrack(Track original)
    {
        existingReplacements.Clear();
        pieceCounter = 0;

        JsonTrackNew converted = new JsonTrackNew();
        converted.trackVersion = 1;
        converted.World = original.WorldIndex;
        if (converted.World == 0)
        {
            converted.World = 1;
        }

        converted.Offset = original.Offset;
        converted.Orientation = original.Orientation;
        converted.Blocks = new JsonTrackNew.B[original.Blocks.Count];

        for (Int32 i = 0; i < original.Blocks.Count; i++)
        {
            Int32 id = ConvertIdToInt(original.Blocks[i].ID);

            String[] originalNeighbours = original.Blocks[i].Neighbors;
            Int32[] newNeighbours = new Int32[originalNeighbours.Length];
            for (Int32 j = 0; j < originalNeighbours.Length; j++)
            {
                newNeighbours[j] = ConvertIdToInt(originalNeighbours[j]);
            }

            // Position z, rotation about x and y, and scale are dropped; eulerAngles.z comes out
            // between 0 and 360.
            converted.Blocks[i] = new JsonTrackNew.B
            {
                ID = id,
                N = newNeighbours,
                Source = original.Blocks[i].Source,
                P = new Vector2(original.Blocks[i].Position.x, original.Blocks[i].Position.y),
                R = original.Blocks[i].Rotation.eulerAngles.z
            };
        }

        return converted;
    }

    public static Track JsonTrackToTrack(JsonTrackNew original)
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

            // Loaded pieces get z 0, a rotation only about z, and unit scale, whatever they had
            // before saving.
            Vector3 pos = new Vector3(original.Blocks[i].P.x, original.Blocks[i].P.y);
            Single rot = original.Blocks[i].R;
            Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, rot);

            converted.Blocks.Add(new PieceData
            {
                ID = id,
                Neighbors = neighbours2,
                Source = original.Blocks[i].Source,
                Position = pos,
                Rotation = rotation,
                Scale = Vector3.one
            });
        }

        return converted;
    }

    /// <summary>
    /// Null or empty IDs, such as unlinked neighbour slots, become -1; any other ID gets the next
    /// counter value the first time it is seen.
    /// </summary>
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

    /// <summary>
    /// Reverses the save mapping in form only: -1 becomes an empty string and other values their
    /// decimal text, not the original GUIDs.
    /// </summary>
    private static String ConvertIntToId(Int32 value)
    {
        if (value == -1)
        {
            return String.Empty;
        }

        return value.ToString();
    }
}


[Serializable]
public class TrackDataContainer
{
    public JsonTrackNew[] tracks; // 0 == Level 1 == tracks[0]

    /// <summary>
    /// Get track data by name, returns NULL if track data can't be found.
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public JsonTrackNew GetTrackDataByName(String fileName)
    {
        if (tracks == null)
        {
            return null;
        }

        // Names shorter than nine characters have no number after the first eight, so they return
        // null.
        if(fileName.Length < 9)
        {
            return null;
        }

        // The number after the first eight characters is one-based: a suffix of 3 selects
        // tracks[2].
        String idString = fileName.Substring(8);
        Int32 id = -1;
        if (Int32.TryParse(idString, out id) == false || id == -1)
        {
            return null; // track id was not a number
        }
        id -= 1;
        
        // Numbers past the end of the array return null.
        if (tracks.Length <= id)
        {
            return null;
        }

        return tracks[id];
    }
}
