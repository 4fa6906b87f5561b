// Stand-in for Unity IAP's generated key class (UnityEngine.Purchasing.Security.AppleTangle): holds no key.
namespace UnityEngine.Purchasing.Security
{
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
