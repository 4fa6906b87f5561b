// Stand-in for the game's server: multiplayer matches.
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// The game's code names no path for its match requests; these paths are this server's.
    /// match/upload (POST MatchInfoUploadOrUpdateRequest) creates the match when MatchId is empty or
    /// unknown, else updates it, and answers MatchViewResponse {MatchId, Players}.
    /// match/list (POST ListMatchesRequest {PlayerId, FacebookId, AppVersion}) answers
    /// MatchesViewResponse {Views: the matches that player is in}.
    /// match/find (POST FindMatchRequest {AppVersion, ExcludingPlayerIds, ExcludingPlayerNames})
    /// answers MatchViewResponse of a match searching for a player, none of whose players is excluded,
    /// or "no_match_found".
    /// match/uploaddata (POST UploadMatchDataRequest {Data, MatchId}) stores the recorded race:
    /// BoolResponse. match/download (GET StringRequest data=MatchId) answers StringResponse {data} or
    /// "no_data".
    /// A player in Players: {Id, PlayerName, FacebookId, RideId, CharId, Wins, Losses, Distance, IsReady}.
    /// </summary>
    public static class MatchEndpoints
    {
        private class MatchPlayer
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

            public bool IsEmpty()
            {
                return string.IsNullOrEmpty(Id) && string.IsNullOrEmpty(PlayerName) && string.IsNullOrEmpty(FacebookId);
            }
        }

        private class Match
        {
            public int Id;
            public string MatchId;
            public bool SearchingForPlayer;
            public string AppVersion = string.Empty;
            public MatchPlayer P1 = new MatchPlayer();
            public MatchPlayer P2 = new MatchPlayer();
            public string Data = string.Empty;
        }

        private static readonly List<Match> matches = new List<Match>();
        private static int matchCount;

        public static ServerReply UploadOrUpdate(ServerRequest request)
        {
            string matchId = request.GetString("MatchId");
            Match match = string.IsNullOrEmpty(matchId) ? null : matches.Find(m => m.MatchId == matchId);
            if (match == null)
            {
                match = NewMatch(matchId);
            }

            match.Id = request.GetInt("Id", match.Id);
            match.SearchingForPlayer = request.GetBool("SearchingForPlayer");
            match.AppVersion = request.GetString("AppVersion") ?? string.Empty;
            ReadPlayer(request, "P1_", match.P1);
            ReadPlayer(request, "P2_", match.P2);
            return ServerReply.Ok(View(match));
        }

        public static ServerReply List(ServerRequest request)
        {
            string playerId = request.GetString("PlayerId");
            string facebookId = request.GetString("FacebookId");
            List<object> views = new List<object>();
            foreach (Match match in matches)
            {
                if (IsPlayer(match.P1, playerId, facebookId) || IsPlayer(match.P2, playerId, facebookId))
                {
                    views.Add(View(match));
                }
            }

            return ServerReply.Ok(new { Views = views });
        }

        public static ServerReply Find(ServerRequest request)
        {
            List<string> excludedIds = request.GetStringList("ExcludingPlayerIds");
            List<string> excludedNames = request.GetStringList("ExcludingPlayerNames");
            foreach (Match match in matches)
            {
                if (!match.SearchingForPlayer || !match.P2.IsEmpty())
                {
                    continue;
                }

                if (excludedIds.Contains(match.P1.Id) || excludedNames.Contains(match.P1.PlayerName))
                {
                    continue;
                }

                return ServerReply.Ok(View(match));
            }

            return ServerReply.Fail("no_match_found", "no match is searching for a player");
        }

        public static ServerReply UploadData(ServerRequest request)
        {
            string matchId = request.GetString("MatchId");
            if (string.IsNullOrEmpty(matchId))
            {
                return ServerReply.Fail("match_not_found", "no MatchId");
            }

            Match match = matches.Find(m => m.MatchId == matchId) ?? NewMatch(matchId);
            match.Data = request.GetString("Data") ?? string.Empty;
            return ServerReply.Data(true);
        }

        public static ServerReply DownloadData(ServerRequest request)
        {
            string matchId = request.GetString("data") ?? request.GetString("MatchId");
            Match match = matches.Find(m => m.MatchId == matchId);
            if (match == null || string.IsNullOrEmpty(match.Data))
            {
                return ServerReply.Fail("no_data", "no recorded race for match " + matchId);
            }

            return ServerReply.Data(match.Data);
        }

        private static Match NewMatch(string matchId)
        {
            Match match = new Match();
            match.MatchId = string.IsNullOrEmpty(matchId) ? "M_" + (++matchCount) + "_" + Guid.NewGuid().ToString("N").Substring(0, 8) : matchId;
            matches.Add(match);
            return match;
        }

        private static void ReadPlayer(ServerRequest request, string prefix, MatchPlayer player)
        {
            player.Id = request.GetString(prefix + "Id") ?? string.Empty;
            player.PlayerName = request.GetString(prefix + "Name") ?? string.Empty;
            player.FacebookId = request.GetString(prefix + "FacebookId") ?? string.Empty;
            player.RideId = request.GetString(prefix + "RideId") ?? string.Empty;
            player.CharId = request.GetString(prefix + "CharId") ?? string.Empty;
            player.Wins = request.GetInt(prefix + "Wins");
            player.Losses = request.GetInt(prefix + "Losses");
            player.Distance = request.GetFloat(prefix + "Distance");
            player.IsReady = request.GetBool(prefix + "IsReady");
        }

        private static bool IsPlayer(MatchPlayer player, string playerId, string facebookId)
        {
            return (!string.IsNullOrEmpty(playerId) && player.Id == playerId)
                || (!string.IsNullOrEmpty(facebookId) && player.FacebookId == facebookId);
        }

        private static object View(Match match)
        {
            List<MatchPlayer> players = new List<MatchPlayer>();
            players.Add(match.P1);
            if (!match.P2.IsEmpty())
            {
                players.Add(match.P2);
            }

            return new { MatchId = match.MatchId, Players = players };
        }
    }
}
