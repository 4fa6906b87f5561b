// Stand-in for the game's server: campaign level leaderboards.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// leaderboard (POST SubmitScoreRequest {LoginToken, leaderboardIdentifier, score}) keeps the
    /// player's fastest time (the score is a time: lower is better) and answers BoolResponse
    /// (true when it improved). leaderboard/list (POST ScoresRequest {leaderboardIdentifier,
    /// startRange, endRange, includeSelf}) answers ScoreRanksResponse {scores: [{UserId, Rank
    /// (0-based), Name, Score, IsUser}]}: ranks startRange..endRange-1, then the caller's own entry
    /// when includeSelf and it lies outside that range.
    /// </summary>
    public static class LeaderboardEndpoints
    {
        private class Entry
        {
            public Account Player;
            public float Score;
            public long Order;
        }

        private static readonly Dictionary<string, List<Entry>> boards = new Dictionary<string, List<Entry>>();
        private static long submitCount;

        public static ServerReply SubmitScore(ServerRequest request)
        {
            Account account = AccountEndpoints.Find(request.Token);
            if (account == null)
            {
                return ServerReply.Fail("invalid_access_token", "no login token");
            }

            string board = request.GetString("leaderboardIdentifier") ?? string.Empty;
            float score = request.GetFloat("score");
            if (score <= 0f)
            {
                return ServerReply.Fail("invalid_score", "the score must be above 0");
            }

            List<Entry> entries = Board(board);
            Entry entry = entries.Find(e => e.Player == account);
            if (entry == null)
            {
                entries.Add(new Entry { Player = account, Score = score, Order = submitCount++ });
                return ServerReply.Data(true);
            }

            if (score < entry.Score)
            {
                entry.Score = score;
                entry.Order = submitCount++;
                return ServerReply.Data(true);
            }

            return ServerReply.Data(false);
        }

        public static ServerReply List(ServerRequest request)
        {
            Account account = AccountEndpoints.Find(request.Token);
            List<Entry> entries = Board(request.GetString("leaderboardIdentifier") ?? string.Empty);
            entries.Sort((a, b) => a.Score != b.Score ? a.Score.CompareTo(b.Score) : a.Order.CompareTo(b.Order));

            int start = System.Math.Max(0, request.GetInt("startRange"));
            int end = request.GetInt("endRange", entries.Count);
            if (end < 0 || end > entries.Count)
            {
                end = entries.Count;
            }

            List<object> scores = new List<object>();
            bool selfListed = false;
            for (int rank = start; rank < end; rank++)
            {
                bool isUser = entries[rank].Player == account;
                selfListed |= isUser;
                scores.Add(View(entries[rank], rank, isUser));
            }

            if (request.GetBool("includeSelf") && !selfListed && account != null)
            {
                int own = entries.FindIndex(e => e.Player == account);
                if (own >= 0)
                {
                    scores.Add(View(entries[own], own, true));
                }
            }

            return ServerReply.Ok(new { scores = scores });
        }

        private static object View(Entry entry, int rank, bool isUser)
        {
            return new
            {
                UserId = entry.Player.Id.ToString(),
                Rank = rank,
                Name = entry.Player.Name,
                Score = entry.Score,
                IsUser = isUser
            };
        }

        private static List<Entry> Board(string name)
        {
            List<Entry> entries;
            if (!boards.TryGetValue(name, out entries))
            {
                entries = new List<Entry>();
                boards[name] = entries;
            }

            return entries;
        }
    }
}
