/*
 * Campaign level upload carrying a key, the app version and the data string.
 */
using System;

[Serializable]
public class UploadCampaignLevelsRequest : BaseRequest
{
    public string Key;
    public string AppVersion;

    public string Data;
}
