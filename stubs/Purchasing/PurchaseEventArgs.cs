// Stand-in for Unity IAP (UnityEngine.Purchasing.PurchaseEventArgs): a finished purchase; constructible so test code can hand one to a listener.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
