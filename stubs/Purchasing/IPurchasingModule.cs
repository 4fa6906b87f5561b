// Stand-in for Unity IAP (UnityEngine.Purchasing.Extension.IPurchasingModule, here in UnityEngine.Purchasing): a store module.
namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }
}
