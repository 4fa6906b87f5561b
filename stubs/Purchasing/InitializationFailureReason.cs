// Stand-in for Unity IAP (UnityEngine.Purchasing.InitializationFailureReason): why initialization failed.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
