/*
 * Request payload carrying a match id and its data string, both defaulting to empty rather than
 * null.
 */
using System;

namespace Assets.Scripts.Server.Requests
{
    [Serializable]
    public class UploadMatchDataRequest : BaseRequest
    {
        public string Data = string.Empty;
        public string MatchId = string.Empty;
    }
}
