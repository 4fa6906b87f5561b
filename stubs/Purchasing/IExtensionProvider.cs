// Stand-in for Unity IAP (UnityEngine.Purchasing.IExtensionProvider): the store-specific extensions.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
