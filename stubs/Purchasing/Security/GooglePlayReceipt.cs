// Stand-in for Unity IAP (UnityEngine.Purchasing.Security.GooglePlayReceipt): a Google Play receipt (none is ever validated here).
using System;

namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }

        public string transactionID { get; private set; }

        public DateTime purchaseDate { get; private set; }

        public string purchaseToken { get; private set; }
    }
}
