// Stand-in for Unity IAP (UnityEngine.Purchasing.Security.AppleInAppPurchaseReceipt): an App Store receipt (none is ever validated here).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }

        public string transactionID { get; private set; }

        public DateTime purchaseDate { get; private set; }

        public string originalTransactionIdentifier { get; private set; }

        public DateTime originalPurchaseDate { get; private set; }
    }
}
