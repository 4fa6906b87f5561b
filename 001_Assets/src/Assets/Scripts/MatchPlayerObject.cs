using System;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// One player of a match as the server keeps it (an element of MatchViewResponse.Players).
    /// Distance is the furthest distance of the player's last recorded race in this match, IsReady
    /// is true once the player has recorded the race the other player is to race against next.
    /// </summary>
    [Serializable]
    public class MatchPlayerObject
    {
        public string Id = string.Empty;
        public string PlayerName = string.Empty;
        public string FacebookId = string.Empty;
        public string RideId = string.Empty;
        public string CharId = string.Empty;
        public int Wins;
        public int Losses;
        public float Distance;
        public bool IsReady;

        // Filled on the device (own Facebook picture), never sent.
        [NonSerialized] public Texture2D ProfilePicture;

        public bool IsOtherPlayer()
        {
            return Id != MultiplayerController.Instance.OwnPlayerId;
        }
    }
}
