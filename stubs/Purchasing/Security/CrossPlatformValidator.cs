// Stand-in for Unity IAP (UnityEngine.Purchasing.Security.CrossPlatformValidator): refuses every receipt, as there is no store key.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Always throws IAPSecurityException: no receipt is valid.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt refused: the stand-in store holds no key and takes no payment");
        }
    }
}
