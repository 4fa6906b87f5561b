// Stand-in for the game's server: the daily challenge and its leaderboards.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// dailychallenge/getinformation (GET) answers DailyChallengeInfoResponse {CurrentDateTimeUTCNow,
    /// CurrentDateTimeNow (DateTime.ToBinary, as ServerTimeResponse), YesterdayTop3Players: the top 3 of
    /// each league yesterday [{rank (1-based), name, leagueName, playerLevel}]}.
    /// dailychallenge/download (GET) answers DailyChallengeDownloadRaceResponse {RaceData: one race a
    /// league [{RandomizedEndlesTrack: track names, WorldNumber}], RandomId: the endless pool order,
    /// 256 indexes into a race's tracks}, derived from the server day; tracks from the game's
    /// Resources/Track Data/Endless files, worlds from the data sheet's available worlds.
    /// dailychallenge/submitscore (POST {GuestUserId, LeaderboardIdentifier "DailyChallenge_League",
    /// Score, CharacterId, RideId, PlayerLevel}) keeps today's best distance (higher is better):
    /// BoolResponse, or "score_is_not_higher".
    /// dailychallenge/list (POST {startRange, endRange (-1: all), includeSelf, guestUserId,
    /// leaderboardIdentifier}) answers DailyChallengeScoreRanksResponse {ownScore, scores: [{Rank
    /// (1-based), PreviousRank (yesterday's, else the same), Name, DistanceScore, IsUser, CharacterId,
    /// RideId, PlayerLevel}]}.
    /// dailychallenge/getlastrank (POST {GuestUserId, LeaderboardIdentifier}) answers
    /// DailyChallengeLastRankResponse {lastRankDataList: [{league, rank}]} for each league the player
    /// raced yesterday, once a day (the rewards are given on it), else "no_last_rank_available".
    /// scheduler/newday (GET) moves the server day on by one: BoolResponse.
    /// </summary>
    public static class DailyChallengeEndpoints
    {
        public const int TracksPerRace = 10;
        public const int EndlessPoolSize = 256;
        private const int RepeatWindow = 3;
        private const string BoardPrefix = "DailyChallenge_";
        private static readonly string[] Leagues = { "Bronze", "Silver", "Gold", "Diamond" };

        private class Entry
        {
            public string UserKey;
            public string Name;
            public float Score;
            public string CharacterId;
            public string RideId;
            public int PlayerLevel;
            public long Order;
        }

        private static readonly Dictionary<int, Dictionary<string, List<Entry>>> days =
            new Dictionary<int, Dictionary<string, List<Entry>>>();
        private static readonly HashSet<string> claimedLastRanks = new HashSet<string>();
        private static int dayOffset;
        private static long submitCount;

        public static ServerReply GetInformation(ServerRequest request)
        {
            List<object> top = new List<object>();
            foreach (KeyValuePair<string, List<Entry>> board in Boards(Today() - 1))
            {
                List<Entry> entries = Sorted(board.Value);
                for (int i = 0; i < entries.Count && i < 3; i++)
                {
                    top.Add(new
                    {
                        rank = i + 1,
                        name = entries[i].Name,
                        leagueName = LeagueOf(board.Key),
                        playerLevel = entries[i].PlayerLevel
                    });
                }
            }

            return ServerReply.Ok(new
            {
                CurrentDateTimeUTCNow = DateTime.UtcNow.AddDays(dayOffset).ToBinary(),
                CurrentDateTimeNow = DateTime.Now.AddDays(dayOffset).ToBinary(),
                YesterdayTop3Players = top
            });
        }

        public static ServerReply Download(ServerRequest request)
        {
            List<string> tracks = EndlessTrackNames();
            if (tracks.Count == 0)
            {
                return ServerReply.Fail("no_data", "no endless tracks found in the game's Resources");
            }

            List<int> worlds = AvailableWorlds();
            int day = Today();
            int count = Math.Min(TracksPerRace, tracks.Count);

            List<object> races = new List<object>();
            for (int league = 0; league < Leagues.Length; league++)
            {
                Random random = new Random(day * 7919 + league);
                List<string> shuffled = new List<string>(tracks);
                for (int i = shuffled.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    string swap = shuffled[i];
                    shuffled[i] = shuffled[j];
                    shuffled[j] = swap;
                }

                races.Add(new
                {
                    RandomizedEndlesTrack = shuffled.GetRange(0, count).ToArray(),
                    WorldNumber = worlds[(day + league) % worlds.Count]
                });
            }

            Random orderRandom = new Random(day);
            int[] order = new int[EndlessPoolSize];
            for (int i = 0; i < order.Length; i++)
            {
                int next;
                do
                {
                    next = orderRandom.Next(count);
                }
                while (count > RepeatWindow && RecentlyUsed(order, i, next));

                order[i] = next;
            }

            return ServerReply.Ok(new { RaceData = races, RandomId = order });
        }

        public static ServerReply SubmitScore(ServerRequest request)
        {
            string userKey = UserKey(request);
            if (userKey == null)
            {
                return ServerReply.Fail("invalid_access_token", "no guest user id or login token");
            }

            List<Entry> entries = Board(Today(), request.GetString("LeaderboardIdentifier") ?? string.Empty);
            float score = request.GetFloat("Score");
            Entry entry = entries.Find(e => e.UserKey == userKey);
            if (entry != null && score <= entry.Score)
            {
                return ServerReply.Fail("score_is_not_higher", "today's score is already higher");
            }

            if (entry == null)
            {
                entry = new Entry();
                entry.UserKey = userKey;
                entries.Add(entry);
            }

            entry.Name = NameOf(request);
            entry.Score = score;
            entry.CharacterId = request.GetString("CharacterId") ?? string.Empty;
            entry.RideId = request.GetString("RideId") ?? string.Empty;
            entry.PlayerLevel = request.GetInt("PlayerLevel");
            entry.Order = submitCount++;
            return ServerReply.Data(true);
        }

        public static ServerReply List(ServerRequest request)
        {
            string userKey = UserKey(request);
            string board = request.GetString("leaderboardIdentifier") ?? string.Empty;
            List<Entry> entries = Sorted(Board(Today(), board));
            List<Entry> yesterday = Sorted(Board(Today() - 1, board));

            int start = Math.Max(0, request.GetInt("startRange"));
            int end = request.GetInt("endRange", -1);
            if (end < 0 || end > entries.Count)
            {
                end = entries.Count;
            }

            List<object> scores = new List<object>();
            for (int i = start; i < end; i++)
            {
                scores.Add(View(entries[i], i, yesterday, userKey));
            }

            object ownScore = null;
            int own = userKey == null ? -1 : entries.FindIndex(e => e.UserKey == userKey);
            if (request.GetBool("includeSelf") && own >= 0)
            {
                ownScore = View(entries[own], own, yesterday, userKey);
            }

            return ServerReply.Ok(new { ownScore = ownScore, scores = scores });
        }

        public static ServerReply GetLastRank(ServerRequest request)
        {
            string userKey = UserKey(request);
            int yesterday = Today() - 1;
            string claim = yesterday + "|" + userKey;
            List<object> ranks = new List<object>();
            if (userKey != null && !claimedLastRanks.Contains(claim))
            {
                foreach (KeyValuePair<string, List<Entry>> board in Boards(yesterday))
                {
                    int index = Sorted(board.Value).FindIndex(e => e.UserKey == userKey);
                    if (index >= 0)
                    {
                        ranks.Add(new { league = LeagueOf(board.Key), rank = index + 1 });
                    }
                }
            }

            if (ranks.Count == 0)
            {
                return ServerReply.Fail("no_last_rank_available", "no rank yesterday, or already given");
            }

            claimedLastRanks.Add(claim);
            return ServerReply.Ok(new { lastRankDataList = ranks });
        }

        public static ServerReply NewDay(ServerRequest request)
        {
            dayOffset++;
            return ServerReply.Data(true);
        }

        private static int Today()
        {
            return (int)(DateTime.UtcNow.AddDays(dayOffset).Date - DateTime.UnixEpoch).TotalDays;
        }

        private static object View(Entry entry, int index, List<Entry> yesterday, string userKey)
        {
            int previous = yesterday.FindIndex(e => e.UserKey == entry.UserKey);
            return new
            {
                Rank = index + 1,
                PreviousRank = previous >= 0 ? previous + 1 : index + 1,
                Name = entry.Name,
                DistanceScore = entry.Score,
                IsUser = entry.UserKey == userKey,
                CharacterId = entry.CharacterId,
                RideId = entry.RideId,
                PlayerLevel = entry.PlayerLevel
            };
        }

        private static string UserKey(ServerRequest request)
        {
            string guest = request.GetString("GuestUserId");
            if (!string.IsNullOrEmpty(guest))
            {
                return "guest:" + guest;
            }

            return string.IsNullOrEmpty(request.Token) ? null : "token:" + request.Token;
        }

        private static string NameOf(ServerRequest request)
        {
            Account account = AccountEndpoints.Find(request.Token);
            if (account != null)
            {
                return account.Name;
            }

            string guest = request.GetString("GuestUserId") ?? string.Empty;
            return "Guest " + (guest.Length > 6 ? guest.Substring(guest.Length - 6) : guest);
        }

        private static string LeagueOf(string board)
        {
            return board.StartsWith(BoardPrefix) ? board.Substring(BoardPrefix.Length) : board;
        }

        private static bool RecentlyUsed(int[] order, int length, int value)
        {
            for (int i = Math.Max(0, length - RepeatWindow); i < length; i++)
            {
                if (order[i] == value)
                {
                    return true;
                }
            }

            return false;
        }

        private static List<Entry> Sorted(List<Entry> entries)
        {
            List<Entry> sorted = new List<Entry>(entries);
            sorted.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Order.CompareTo(b.Order));
            return sorted;
        }

        private static Dictionary<string, List<Entry>> Boards(int day)
        {
            Dictionary<string, List<Entry>> boards;
            if (!days.TryGetValue(day, out boards))
            {
                boards = new Dictionary<string, List<Entry>>();
                days[day] = boards;
            }

            return boards;
        }

        private static List<Entry> Board(int day, string name)
        {
            Dictionary<string, List<Entry>> boards = Boards(day);
            List<Entry> entries;
            if (!boards.TryGetValue(name, out entries))
            {
                entries = new List<Entry>();
                boards[name] = entries;
            }

            return entries;
        }

        /// <summary>Every track name in the pools of Resources/Track Data/Endless/*.json, in file order.</summary>
        private static List<string> EndlessTrackNames()
        {
            List<string> names = new List<string>();
            string resources = RepoFiles.ResourcesFolder();
            string folder = resources == null ? null : Path.Combine(resources, "Track Data", "Endless");
            if (folder == null || !Directory.Exists(folder))
            {
                return names;
            }

            string[] files = Directory.GetFiles(folder, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                try
                {
                    JArray pools = JObject.Parse(File.ReadAllText(file))["pools"] as JArray;
                    if (pools == null)
                    {
                        continue;
                    }

                    foreach (JToken pool in pools)
                    {
                        JArray tracks = pool["tracks"] as JArray;
                        if (tracks == null)
                        {
                            continue;
                        }

                        foreach (JToken track in tracks)
                        {
                            string name = (string)track;
                            if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                            {
                                names.Add(name);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("skipping " + file + ": " + e.Message);
                }
            }

            return names;
        }

        /// <summary>The ids of the data sheet's available worlds; world 1 if the sheet has none.</summary>
        private static List<int> AvailableWorlds()
        {
            List<int> worlds = new List<int>();
            try
            {
                string text = DataEndpoints.ReadDataSheet();
                JArray rows = text == null ? null : JObject.Parse(text)["Worlds"] as JArray;
                if (rows != null)
                {
                    foreach (JToken row in rows)
                    {
                        if (row["isAvailable"] != null && (bool)row["isAvailable"] && row["id"] != null)
                        {
                            worlds.Add((int)row["id"]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("no worlds from the data sheet: " + e.Message);
            }

            if (worlds.Count == 0)
            {
                worlds.Add(1);
            }

            return worlds;
        }
    }
}
