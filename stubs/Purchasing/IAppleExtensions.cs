// Stand-in for Unity IAP (UnityEngine.Purchasing.IAppleExtensions): the App Store extension.
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
