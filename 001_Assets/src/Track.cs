/*
 * Holds a track's world index, placement offset, orientation and piece data, and handles its file
 * I/O. Loading reads JSON either from the local Tracks folder through IOUtil or from Resources.
 * InternalLoadTrack then reads trackVersion and hands the text to the matching converter: version
 * 0 to TrackConverter and version 1 to TrackConverterNew. SaveAs always writes the version 1
 * layout. LoadASyncRoutine is a coroutine that reports through its callback rather than returning
 * the track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StringExt;
using UnityEngine;

public class Track
{
    public int WorldIndex;

    public List<PieceData> Blocks = new List<PieceData>();

    public Vector3 Offset;
    public Vector3 Orientation;

    public const string resourceSubPath = "Track Data/Tracks/";

    public const string fileSubPath = "Tracks/";

    public const string fileExtension = ".json";

    public static string LoadJson(string fileName, TrackFileLocation location)
    {
        if (location == TrackFileLocation.LocalFolder)
        {
            // Local files carry the .json extension and live under the Tracks sub-folder; the
            // Resources path below uses no extension.
            return IOUtil.LoadText(fileName + fileExtension, fileSubPath);
        }

        // Read string.
        string levelPath = resourceSubPath + fileName;
        var data = Resources.Load<TextAsset>(levelPath);
        if (data == null)
        {
            return null;
        }

        return data.text;
    }

    public static IEnumerator LoadASyncRoutine(string fileName, TrackFileLocation location, Action<Track> callback)
    {
        string json = null;
        // Campaign levels are local-folder names starting with Level_; for them, a downloaded
        // level set takes priority over the file on disk.
        Boolean isCampaignLevel = (location == TrackFileLocation.LocalFolder) && fileName.StartsWith("Level_");

        // This code is called when downloading campaign levels is done.
        if (isCampaignLevel && GameController.PlayerData != null && GameController.PlayerData.loadedCampaignLevelsVersion != -1)
        {
            // An exception while reading the downloaded set is logged, and the routine falls back
            // to the normal load below; a missing file, entry or conversion result falls back the
            // same way.
            try
            {
                string json2 = IOUtil.LoadText("DownloadedCampaignLevels", "Campaign");
                if (string.IsNullOrEmpty(json2) == false)
                {
                    TrackDataContainer dataContainer = JsonUtility.FromJson<TrackDataContainer>(json2);
                    if (dataContainer != null)
                    {
                        JsonTrackNew data = dataContainer.GetTrackDataByName(fileName);
                        if (data != null)
                        {
                            Track track2 = TrackConverterNew.JsonTrackToTrack(data);
                            if (track2 != null)
                            {
                                callback.Invoke(track2);
                                yield break;
                            }
                        }
                    }
                }
            }
            catch
            {
                Debug.LogError("Something went wrong getting downloaded campaign levels");
            }
        }

        if (location == TrackFileLocation.LocalFolder)
        {
            json = IOUtil.LoadText(fileName + fileExtension, fileSubPath);
        }
        else
        {
            string levelPath = resourceSubPath + fileName;
            ResourceRequest request = Resources.LoadAsync<TextAsset>(levelPath);

            // Polls the asynchronous Resources request once per frame until it completes.
            while (!request.isDone)
            {
                yield return null;
            }

            var asset = (TextAsset)request.asset;
            if (asset == null)
            {
                Debug.LogError("Failed to load track resource!");
                callback.Invoke(null);
                yield break;
            }

            json = asset.text;
        }

        // Each failure path invokes the callback with null, so callers must handle a null track.
        if (string.IsNullOrEmpty(json))
        {
            callback.Invoke(null);
            yield break;
        }

        Track track = InternalLoadTrack(json);
        if (track == null)
        {
            callback.Invoke(null);
            yield break;
        }

        callback.Invoke(track);
    }

    private static Track InternalLoadTrack(String json)
    {
        try
        {
            // The first pass reads only trackVersion; files without that field parse as 0 and load
            // with the version 0 layout.
            JsonTrackVersion jsonTrack = JsonUtility.FromJson<JsonTrackVersion>(json);
            Track track = null;
            switch (jsonTrack.trackVersion)
            {
                case 0:
                    JsonTrack loadedJson0 = JsonUtility.FromJson<JsonTrack>(json);
                    if (loadedJson0 !=  null)
                    {
                        track = TrackConverter.JsonTrackToTrack(loadedJson0);
                    }
                    break;
                case 1:
                    JsonTrackNew loadedJson1 = JsonUtility.FromJson<JsonTrackNew>(json);
                    if (loadedJson1 != null)
                    {
                        track = TrackConverterNew.JsonTrackToTrack(loadedJson1);
                    }
                    break;

                default:
                    Debug.LogError("Unknown track version used! " + jsonTrack.trackVersion);
                    break;
            }

            return track;
        }
        catch
        {
            // A parse or conversion exception returns null instead of propagating to the
            // coroutine.
            return null;
        }
    }

    internal static Boolean RenameFile(String originalFileName, String newFileName)
    {
        // Both names are given without an extension; .json is appended and the file stays in the
        // Tracks sub-folder.
        return IOUtil.RenameFile(originalFileName + fileExtension, newFileName + fileExtension, fileSubPath, true);
    }

    public static void SaveJson(string fileName, string json)
    {
        IOUtil.SaveText(json, fileName + fileExtension, fileSubPath, false);
    }

    public void SaveAs(string fileName)
    {
        // The conversion keeps only x, y and the z rotation of each piece, so depth, the other
        // rotation axes and scale are not written.
        JsonTrackNew dataToSave = TrackConverterNew.TrackToJsonTrack(this);

        // Convert JSON data into a string.
        string json = JsonUtility.ToJson(dataToSave);

        IOUtil.SaveText(json, fileName + fileExtension, fileSubPath, false);
    }

    public static List<string> GetAllLocalTrackNames()
    {
        // Leaves out the excluded ucl_downloaded entry and every name starting with UCL_.
        string[] files = IOUtil.GetFilesIn(fileSubPath, fileExtension, true, new string[] { "ucl_downloaded" });

        List<string> trackList = new List<string>();

        for (int i = 0; i < files.Length; i++)
        {
            if (files[i].StartsWithFast("UCL_") == true)
            {
                continue;
            }
            else
            {
                trackList.Add(files[i]);
            }
        }

        return trackList;
    }

    public static int GetWorldIndexForLocalTrack(string trackName)
    {
        if (string.IsNullOrEmpty(trackName))
        {
            return 1;
        }

        string json = LoadJson(trackName, TrackFileLocation.LocalFolder);
        if (string.IsNullOrEmpty(json))
        {
            // A missing UCL_ track falls back to the ucl_downloaded file; that name does not start
            // with UCL_, so the recursion stops after one step.
            if (trackName.StartsWith("UCL_"))
            {
                return GetWorldIndexForLocalTrack("ucl_downloaded");
            }

            return 1;
        }

        // Parsed with the version 0 class whatever the file's version; only World is used, and
        // both layouts name that field the same.
        JsonTrack loadedData = JsonUtility.FromJson<JsonTrack>(json);

        if (loadedData == null)
        {
            return 1;
        }

        Track track = TrackConverter.JsonTrackToTrack(loadedData);

        if (track.WorldIndex == 0)
        {
            track.WorldIndex = 1;
        }
        
        return track.WorldIndex;
    }
}
