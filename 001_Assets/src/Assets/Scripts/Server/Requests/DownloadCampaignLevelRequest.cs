/*
 * Serializable request payload naming an app version and a region id for a campaign level
 * download; it does not derive from BaseRequest, so it carries no login token.
 */
using System;

namespace Assets.Scripts.Server.Requests
{
    [Serializable]
    public class DownloadCampaignLevelRequest
    {
        public string AppVersion;
        public string regionId;
    }
}
