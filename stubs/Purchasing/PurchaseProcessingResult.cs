// Stand-in for Unity IAP (UnityEngine.Purchasing.PurchaseProcessingResult): what the listener answers a purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
