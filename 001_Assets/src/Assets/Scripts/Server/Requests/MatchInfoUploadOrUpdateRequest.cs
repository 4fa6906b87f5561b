/*
 * Flat payload describing one match, whether it is searching for a player, and two player slots,
 * P1 and P2, each with id, name, Facebook id, ride, character, win and loss counts, distance and a
 * ready flag. String fields default to empty, so an unfilled slot holds empty strings rather than
 * nulls.
 */
namespace Assets.Scripts.Server.Requests
{
    public class MatchInfoUploadOrUpdateRequest : BaseRequest
    {
        public int Id;
        public string MatchId;
        public bool SearchingForPlayer;
        public string AppVersion;

        public string P1_Id = string.Empty;
        public string P1_Name = string.Empty;
        public string P1_FacebookId = string.Empty;
        public string P1_RideId = string.Empty;
        public string P1_CharId = string.Empty;
        public int P1_Wins;
        public int P1_Losses;
        public float P1_Distance;
        public bool P1_IsReady;

        public string P2_Id = string.Empty;
        public string P2_Name = string.Empty;
        public string P2_FacebookId = string.Empty;
        public string P2_RideId = string.Empty;
        public string P2_CharId = string.Empty;
        public int P2_Wins;
        public int P2_Losses;
        public float P2_Distance;
        public bool P2_IsReady;
    }
}
