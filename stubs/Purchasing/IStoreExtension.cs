// Stand-in for Unity IAP (UnityEngine.Purchasing.IStoreExtension): base of the store extensions.
namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }
}
