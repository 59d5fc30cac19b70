// Stand-in for the app store behind Unity IAP. Every purchase and restore is answered unpaid;
// only a test's own code sets Paid. Reached only through IAPManager.
using System;

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        /// <summary>
        /// Set by tests alone, to follow a paid purchase.
        /// </summary>
        public static bool Paid;

        public static void Purchase(string productId, Action<string> onPurchased, Action<string> onFailed)
        {
            Debug.Log("Store: " + productId + (Paid ? " paid" : " unpaid"));
            if (Paid)
                onPurchased(productId);
            else
                onFailed(productId);
        }

        public static void Restore(Action<bool> onRestored)
        {
            Debug.Log("Store: restore " + (Paid ? "paid" : "unpaid"));
            onRestored(Paid);
        }
    }
}
