// Stand-in for the game's server: shared user-created levels (ucl/*).
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
    /// <summary>
    /// ucl/upload (POST UploadLevelRequest {LevelData, CreatorId, AppVersion}) stores the level and
    /// answers StringResponse {data: "UCL_" + 8 capitals/digits}; empty LevelData answers "empty_data".
    /// ucl/list (POST ListLevelRequest {Page, ListType 1 New / 2 TopRated, AppVersion}) answers
    /// UCLViewsResponse {views: [{UclId, CreatorId, RatingScore, TimeStampUTC (unix seconds),
    /// AppVersion}]}, 50 a page, newest first or best rated first.
    /// ucl/download (GET StringRequest data=code) answers UCLDownloadResponse {data, uclViewData}, or
    /// "invalid_key" (not UCL_ + 8 letters/digits), "key_not_found", "empty_data".
    /// ucl/rate (POST RateLevelRequest {UCLKey, IsRatedUp}) counts one vote (+1/-1) a player a level,
    /// a new vote replacing the old, and answers BoolResponse; "key_not_found" for an unknown level.
    /// </summary>
    public static class LevelEndpoints
    {
        public const int PageSize = 50;
        private const string CodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        private class Level
        {
            public string UclId;
            public string CreatorId;
            public string Data;
            public string AppVersion;
            public long TimeStampUTC;
            public long Order;
            public Dictionary<string, int> Votes = new Dictionary<string, int>();

            public int RatingScore
            {
                get
                {
                    int sum = 0;
                    foreach (int vote in Votes.Values)
                    {
                        sum += vote;
                    }

                    return sum;
                }
            }
        }

        private static readonly Dictionary<string, Level> levels = new Dictionary<string, Level>();
        private static readonly Random random = new Random();
        private static long uploadCount;

        public static ServerReply Upload(ServerRequest request)
        {
            string data = request.GetString("LevelData");
            if (string.IsNullOrEmpty(data))
            {
                return ServerReply.Fail("empty_data", "the level is empty");
            }

            string code;
            do
            {
                StringBuilder builder = new StringBuilder("UCL_");
                for (int i = 0; i < 8; i++)
                {
                    builder.Append(CodeChars[random.Next(CodeChars.Length)]);
                }

                code = builder.ToString();
            }
            while (levels.ContainsKey(code));

            Level level = new Level();
            level.UclId = code;
            level.CreatorId = request.GetString("CreatorId") ?? string.Empty;
            level.AppVersion = request.GetString("AppVersion") ?? string.Empty;
            level.Data = data;
            level.TimeStampUTC = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            level.Order = uploadCount++;
            levels[code] = level;

            return ServerReply.Data(code);
        }

        public static ServerReply List(ServerRequest request)
        {
            string listType = request.GetString("ListType") ?? string.Empty;
            bool topRated = listType == "2" || listType.Equals("TopRated", StringComparison.OrdinalIgnoreCase);

            List<Level> sorted = new List<Level>(levels.Values);
            sorted.Sort((a, b) =>
            {
                if (topRated && a.RatingScore != b.RatingScore)
                {
                    return b.RatingScore.CompareTo(a.RatingScore);
                }

                return b.Order.CompareTo(a.Order);
            });

            int start = Math.Max(0, request.GetInt("Page")) * PageSize;
            List<object> views = new List<object>();
            for (int i = start; i < sorted.Count && i < start + PageSize; i++)
            {
                views.Add(View(sorted[i]));
            }

            return ServerReply.Ok(new { views = views });
        }

        public static ServerReply Download(ServerRequest request)
        {
            string code = request.GetString("data") ?? string.Empty;
            if (!IsValidCode(code))
            {
                return ServerReply.Fail("invalid_key", "a level code is UCL_ and 8 letters or digits");
            }

            Level level;
            if (!levels.TryGetValue(code.ToUpperInvariant(), out level))
            {
                return ServerReply.Fail("key_not_found", "no level " + code);
            }

            if (string.IsNullOrEmpty(level.Data))
            {
                return ServerReply.Fail("empty_data", "the level is empty");
            }

            return ServerReply.Ok(new { data = level.Data, uclViewData = View(level) });
        }

        public static ServerReply Rate(ServerRequest request)
        {
            Account account = AccountEndpoints.Find(request.Token);
            if (account == null)
            {
                return ServerReply.Fail("invalid_access_token", "no login token");
            }

            string code = (request.GetString("UCLKey") ?? string.Empty).ToUpperInvariant();
            Level level;
            if (!levels.TryGetValue(code, out level))
            {
                return ServerReply.Fail("key_not_found", "no level " + code);
            }

            level.Votes[account.LoginToken] = request.GetBool("IsRatedUp") ? 1 : -1;
            return ServerReply.Data(true);
        }

        private static bool IsValidCode(string code)
        {
            if (code.Length != 12 || !code.StartsWith("UCL_", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            for (int i = 4; i < code.Length; i++)
            {
                if (CodeChars.IndexOf(char.ToUpperInvariant(code[i])) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        private static object View(Level level)
        {
            return new
            {
                UclId = level.UclId,
                CreatorId = level.CreatorId,
                RatingScore = level.RatingScore,
                TimeStampUTC = level.TimeStampUTC,
                AppVersion = level.AppVersion
            };
        }
    }
}
