// Stand-in for the Spil Games SDK (SpilGames.Unity.Helpers.GameData.TrackingItem): an item line of a wallet event.
namespace SpilGames.Unity.Helpers.GameData
{
    public class TrackingItem
    {
        public string name;

        public int amount;

        public int delta;

        public int type;
    }
}
