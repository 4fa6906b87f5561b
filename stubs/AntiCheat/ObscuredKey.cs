// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): per-instance keys for the obscured values.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        public static int Next()
        {
            int key = System.Random.Shared.Next(1, int.MaxValue);
            return key;
        }

        public static long NextLong()
        {
            return System.Random.Shared.NextInt64(1, long.MaxValue);
        }
    }
}
