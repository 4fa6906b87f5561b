// Stand-in for the game's server: data sheet and campaign level endpoints.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// datasheet/version (IntResponse), datasheet/ (StringResponse: the raw sheet JSON),
    /// campaign/version (IntResponse), campaign/download (StringResponse: a TrackDataContainer JSON).
    /// The sheet is the file in GAME_SERVER_DATASHEET, else the game's Resources/datasheet_initial;
    /// its version is GAME_SERVER_DATASHEET_VERSION, else the file's own SheetVersion[0].versionnumber.
    /// Campaign: version GAME_SERVER_CAMPAIGN_VERSION (default 0, nothing newer), levels from the
    /// file in GAME_SERVER_CAMPAIGN (default: no tracks).
    /// </summary>
    public static class DataEndpoints
    {
        public static ServerReply DataSheetVersion(ServerRequest request)
        {
            return ServerReply.Data(ServedSheetVersion(ReadDataSheet()));
        }

        public static ServerReply DataSheetDownload(ServerRequest request)
        {
            string text = ReadDataSheet();
            if (string.IsNullOrEmpty(text))
            {
                return ServerReply.Fail("no_data", "no data sheet file");
            }

            int served = ServedSheetVersion(text);
            if (served != FileSheetVersion(text))
            {
                // The sheet carries the version the server announces, so the client stores that one.
                JObject sheet = JObject.Parse(text);
                JArray versions = sheet["SheetVersion"] as JArray;
                if (versions != null && versions.Count > 0 && versions[0] is JObject)
                {
                    versions[0]["versionnumber"] = served;
                    text = sheet.ToString(Newtonsoft.Json.Formatting.None);
                }
            }

            return ServerReply.Data(text);
        }

        public static ServerReply CampaignVersion(ServerRequest request)
        {
            int version;
            string text = Environment.GetEnvironmentVariable("GAME_SERVER_CAMPAIGN_VERSION");
            if (string.IsNullOrEmpty(text) || !int.TryParse(text, out version))
            {
                version = 0;
            }

            return ServerReply.Data(version);
        }

        public static ServerReply CampaignDownload(ServerRequest request)
        {
            string path = Environment.GetEnvironmentVariable("GAME_SERVER_CAMPAIGN");
            if (!string.IsNullOrEmpty(path))
            {
                if (!File.Exists(path))
                {
                    return ServerReply.Fail("no_data", "no campaign file");
                }

                return ServerReply.Data(File.ReadAllText(path));
            }

            return ServerReply.Data("{\"tracks\":[]}");
        }

        public static string ReadDataSheet()
        {
            string path = Environment.GetEnvironmentVariable("GAME_SERVER_DATASHEET");
            if (string.IsNullOrEmpty(path))
            {
                path = RepoFiles.ResourcePath("datasheet_initial");
            }

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            return File.ReadAllText(path);
        }

        private static int ServedSheetVersion(string sheetText)
        {
            int version;
            string text = Environment.GetEnvironmentVariable("GAME_SERVER_DATASHEET_VERSION");
            if (!string.IsNullOrEmpty(text) && int.TryParse(text, out version))
            {
                return version;
            }

            return FileSheetVersion(sheetText);
        }

        private static int FileSheetVersion(string sheetText)
        {
            if (string.IsNullOrEmpty(sheetText))
            {
                return 0;
            }

            try
            {
                JToken version = JObject.Parse(sheetText).SelectToken("SheetVersion[0].versionnumber");
                return version != null ? (int)version : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
