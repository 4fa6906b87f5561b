using System;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The recorded race of a match: the recording bytes, the endless track names and the order of
    /// the endless pool, so the other player races the same tracks against it. Sent to the server
    /// as the Data text of UploadMatchDataRequest (JSON, recording in base64).
    /// </summary>
    [Serializable]
    public class MatchDataObject
    {
        public string Recording = string.Empty;
        public string[] TrackNames = new string[0];
        public int[] EndlessPool = new int[0];

        public MatchDataObject()
        {
        }

        public MatchDataObject(byte[] recordingBytes, string[] trackNames, int[] endlessPool)
        {
            Recording = recordingBytes != null ? Convert.ToBase64String(recordingBytes) : string.Empty;
            TrackNames = trackNames ?? new string[0];
            EndlessPool = endlessPool ?? new int[0];
        }

        public byte[] GetRecordingBytes()
        {
            return string.IsNullOrEmpty(Recording) ? null : Convert.FromBase64String(Recording);
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public static MatchDataObject FromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonUtility.FromJson<MatchDataObject>(json);
        }
    }
}
