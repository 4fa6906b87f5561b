/*
 * Match search payload holding the app version plus lists of player ids and names to exclude; both
 * lists start empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Server.Requests
{
    [Serializable]
    class FindMatchRequest : BaseRequest
    {
        public string AppVersion = String.Empty;
        public List<string> ExcludingPlayerIds = new List<string>();
        public List<string> ExcludingPlayerNames = new List<string>();
    }
}
