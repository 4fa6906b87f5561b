// Stand-in for Unity IAP's generated key class (UnityEngine.Purchasing.Security.GooglePlayTangle): holds no key.
namespace UnityEngine.Purchasing.Security
{
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
