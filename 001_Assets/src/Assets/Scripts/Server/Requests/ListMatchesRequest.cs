/*
 * Request payload for listing matches, identifying the player by id and Facebook id along with the
 * app version.
 */
using System;

namespace Assets.Scripts.Server.Requests
{
    [Serializable]
    class ListMatchesRequest : BaseRequest
    {
        public string PlayerId;
        public string FacebookId;
        public string AppVersion;
    }
}
