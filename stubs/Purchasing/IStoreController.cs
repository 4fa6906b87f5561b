// Stand-in for Unity IAP (UnityEngine.Purchasing.IStoreController): the store the game buys from.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }
}
