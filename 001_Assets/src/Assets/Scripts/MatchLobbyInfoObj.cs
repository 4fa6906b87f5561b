using System.Collections.Generic;
using Assets.Scripts.Server.Requests;
using Assets.Scripts.Server.Responses;

namespace Assets.Scripts
{
    /// <summary>
    /// A match as the lobby and the race see it: the server's MatchId and its one or two players.
    /// The player whose Id is the device player's own id is the own player, the other one the
    /// opponent (none while a new match waits for a random player).
    /// </summary>
    public class MatchLobbyInfoObj
    {
        public int Id;
        public string MatchId = string.Empty;
        public bool SearchingForPlayer;
        public List<MatchPlayerObject> Players = new List<MatchPlayerObject>();

        public MatchLobbyInfoObj()
        {
        }

        public MatchLobbyInfoObj(MatchViewResponse view)
        {
            MatchId = view.MatchId;
            if (view.Players != null)
            {
                Players.AddRange(view.Players);
            }
            SearchingForPlayer = Players.Count < 2;
        }

        public MatchPlayerObject GetOwnPlayer()
        {
            for (int i = 0; i < Players.Count; i++)
            {
                if (!Players[i].IsOtherPlayer())
                {
                    return Players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The player other than the given one; with null, the player other than the own player.
        /// </summary>
        public MatchPlayerObject GetOtherPlayer(MatchPlayerObject player)
        {
            if (player == null)
            {
                player = GetOwnPlayer();
            }
            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i] != player)
                {
                    return Players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True when the player went further than the other player in their last races.
        /// </summary>
        public bool HasWon(MatchPlayerObject player)
        {
            MatchPlayerObject other = GetOtherPlayer(player);
            if (player == null || other == null)
            {
                return false;
            }
            return player.Distance > other.Distance;
        }

        public bool HasMoreWins(MatchPlayerObject player)
        {
            MatchPlayerObject other = GetOtherPlayer(player);
            if (other == null)
            {
                return true;
            }
            return player.Wins >= other.Wins;
        }

        /// <summary>
        /// The own player's turn: the other player has recorded a race the own player has not raced yet.
        /// </summary>
        public bool IsOwnTurn()
        {
            MatchPlayerObject own = GetOwnPlayer();
            MatchPlayerObject other = GetOtherPlayer(own);
            return own != null && other != null && other.IsReady && !own.IsReady;
        }

        public MatchInfoUploadOrUpdateRequest ToUploadRequest(string appVersion)
        {
            MatchInfoUploadOrUpdateRequest request = new MatchInfoUploadOrUpdateRequest();
            request.Id = Id;
            request.MatchId = MatchId;
            request.SearchingForPlayer = SearchingForPlayer;
            request.AppVersion = appVersion;

            if (Players.Count > 0)
            {
                MatchPlayerObject p1 = Players[0];
                request.P1_Id = p1.Id;
                request.P1_Name = p1.PlayerName;
                request.P1_FacebookId = p1.FacebookId;
                request.P1_RideId = p1.RideId;
                request.P1_CharId = p1.CharId;
                request.P1_Wins = p1.Wins;
                request.P1_Losses = p1.Losses;
                request.P1_Distance = p1.Distance;
                request.P1_IsReady = p1.IsReady;
            }
            if (Players.Count > 1)
            {
                MatchPlayerObject p2 = Players[1];
                request.P2_Id = p2.Id;
                request.P2_Name = p2.PlayerName;
                request.P2_FacebookId = p2.FacebookId;
                request.P2_RideId = p2.RideId;
                request.P2_CharId = p2.CharId;
                request.P2_Wins = p2.Wins;
                request.P2_Losses = p2.Losses;
                request.P2_Distance = p2.Distance;
                request.P2_IsReady = p2.IsReady;
            }
            return request;
        }
    }
}
