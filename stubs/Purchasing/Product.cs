// Stand-in for Unity IAP (UnityEngine.Purchasing.Product): a store product; constructible so test code can build a purchase.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        /// <summary>The store receipt; null for a product not bought.</summary>
        public string receipt { get; private set; }
    }
}
