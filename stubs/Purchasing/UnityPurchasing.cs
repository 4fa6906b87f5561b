// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing): starts the store; billing here is always unpaid.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Always succeeds: the listener's OnInitialized gets a store listing the builder's
        /// products with a price string. That store never takes money (see UnpaidStoreController).
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            UnpaidStoreController controller = new UnpaidStoreController(listener, builder.Products);
            Debug.Log("UnityPurchasing (stand-in) initialized with " + builder.Products.Count + " products");
            listener.OnInitialized(controller, controller);
        }
    }
}
