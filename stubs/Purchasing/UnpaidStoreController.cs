// Stand-in for Unity IAP (UnityEngine.Purchasing): the store behind UnityPurchasing, which lists products and declines every payment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Lists each product with the price "$0.99" and no receipt. InitiatePurchase always ends in
    /// the listener's OnPurchaseFailed with PaymentDeclined (an unknown id: PurchasingUnavailable).
    /// A restore succeeds with nothing to restore.
    /// </summary>
    internal sealed class UnpaidStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public UnpaidStoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            Product[] all = new Product[definitions.Count];
            for (int i = 0; i < definitions.Count; i++)
            {
                all[i] = new Product(definitions[i], new ProductMetadata("$0.99", string.Empty, 0.99m), null);
            }
            products = new ProductCollection(all);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = Array.Find(products.all, p => p.definition.id == productId);
            PurchaseFailureReason reason = product == null ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.PaymentDeclined;
            Debug.Log("Store (stand-in): purchase of " + productId + " failed: " + reason);
            listener.OnPurchaseFailed(product, reason);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("Store (stand-in): confirmed " + (product == null ? "nothing" : product.definition.id));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            return default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store (stand-in): restore: nothing to restore");
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
