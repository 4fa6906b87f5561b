/*
 * Level upload carrying the level data string, its creator id and the app version.
 */
using System;

[Serializable]
public class UploadLevelRequest : BaseRequest
{
    public string LevelData;
    public string CreatorId;
    public string AppVersion;
}
