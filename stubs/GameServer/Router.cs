// Stand-in for the game's server: maps each endpoint path the game calls to its handler.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace GameServer
{
    public class Router
    {
        private readonly Dictionary<string, Func<ServerRequest, ServerReply>> routes =
            new Dictionary<string, Func<ServerRequest, ServerReply>>(StringComparer.OrdinalIgnoreCase);

        public Router()
        {
            routes["datasheet/version"] = DataEndpoints.DataSheetVersion;
            routes["datasheet"] = DataEndpoints.DataSheetDownload;
            routes["campaign/version"] = DataEndpoints.CampaignVersion;
            routes["campaign/download"] = DataEndpoints.CampaignDownload;

            routes["login"] = AccountEndpoints.Login;
            routes["playerdata"] = AccountEndpoints.PlayerData;

            routes["leaderboard"] = LeaderboardEndpoints.SubmitScore;
            routes["leaderboard/list"] = LeaderboardEndpoints.List;

            routes["ucl/upload"] = LevelEndpoints.Upload;
            routes["ucl/list"] = LevelEndpoints.List;
            routes["ucl/download"] = LevelEndpoints.Download;
            routes["ucl/rate"] = LevelEndpoints.Rate;

            routes["dailychallenge/getinformation"] = DailyChallengeEndpoints.GetInformation;
            routes["dailychallenge/download"] = DailyChallengeEndpoints.Download;
            routes["dailychallenge/getlastrank"] = DailyChallengeEndpoints.GetLastRank;
            routes["dailychallenge/submitscore"] = DailyChallengeEndpoints.SubmitScore;
            routes["dailychallenge/list"] = DailyChallengeEndpoints.List;
            routes["scheduler/newday"] = DailyChallengeEndpoints.NewDay;

            routes["match/list"] = MatchEndpoints.List;
            routes["match/find"] = MatchEndpoints.Find;
            routes["match/upload"] = MatchEndpoints.UploadOrUpdate;
            routes["match/uploaddata"] = MatchEndpoints.UploadData;
            routes["match/download"] = MatchEndpoints.DownloadData;
        }

        public void Handle(HttpListenerContext context)
        {
            ServerReply reply;
            ServerRequest request = null;
            try
            {
                request = ServerRequest.Read(context.Request);
                Func<ServerRequest, ServerReply> handler;
                if (routes.TryGetValue(request.Path, out handler))
                {
                    reply = handler(request);
                }
                else
                {
                    reply = ServerReply.Fail("not_found", "no endpoint " + request.Path, 404);
                }
            }
            catch (Exception e)
            {
                reply = ServerReply.Fail("server_error", e.Message, 500);
            }

            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod,
                request != null ? request.Path : context.Request.RawUrl,
                string.IsNullOrEmpty(reply.Error) ? "ok" : reply.Error);

            try
            {
                byte[] body = Encoding.UTF8.GetBytes(reply.ToJson());
                context.Response.StatusCode = reply.StatusCode;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("reply failed: " + e.Message);
            }
        }
    }
}
