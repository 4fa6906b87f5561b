/*
 * Request uploading endless track file names with their random ids and the app version.
 */
using System;

public class DailyChallengeUploadEndlessFileNamesRequest : BaseRequest
{
    public string[] EndlessTrackFilenames;
    public int[] RandomId;

    public string AppVersion = String.Empty;
}
