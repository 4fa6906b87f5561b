// Stand-in for Unity IAP (UnityEngine.Purchasing.Security.IPurchaseReceipt): a validated receipt.
namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
    }
}
