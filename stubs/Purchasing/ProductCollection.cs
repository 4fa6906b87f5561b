// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductCollection): the products a store answered.
namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        public ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; private set; }
    }
}
