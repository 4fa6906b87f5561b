/*
 * Deserialized view of one match: its id and the list of player objects taking part in it.
 */
using Assets.Scripts.Server.Requests;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Server.Responses
{
    [Serializable]
    public class MatchViewResponse
    {
        public string MatchId;
        public List<MatchPlayerObject> Players;
    }
}
