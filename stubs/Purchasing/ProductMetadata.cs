// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductMetadata): a product's store price and text.
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unlike Unity IAP's class, this metadata has no localized title and no currency code.
    /// </summary>
    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString, string localizedDescription, decimal localizedPrice)
        {
            this.localizedPriceString = localizedPriceString;
            this.localizedDescription = localizedDescription;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }

        public string localizedDescription { get; private set; }

        public decimal localizedPrice { get; private set; }
    }
}
