/*
 * Response wrapper holding a list of match views, one entry per match.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Server.Responses
{
    [Serializable]
    public class MatchesViewResponse
    {
        public List<MatchViewResponse> Views;
    }
}
