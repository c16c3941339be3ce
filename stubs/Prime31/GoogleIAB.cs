// Stand-in for the Prime31 Google Play in-app billing plugin (the store is not reachable here): init reports billing
// supported, the inventory holds nothing owned and no SKUs, and every purchase or consumption fails as unpaid.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public long purchaseTime;
        public string orderId;
        public string purchaseToken;
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void InventoryQueried() => queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
        internal static void PurchaseFailed(string reason, int code) => purchaseFailedEvent?.Invoke(reason, code);
        internal static void ConsumeFailed(string reason) => consumePurchaseFailedEvent?.Invoke(reason);
    }

    public static class GoogleIAB
    {
        /// <summary>Google Play's response code for a purchase the user did not pay for.</summary>
        const int cUserCanceled = 1;

        public static void init(string publicKey) => GoogleIABManager.BillingSupported();
        public static void setAutoVerifySignatures(bool shouldVerify) { }
        public static void queryInventory(string[] skus) => GoogleIABManager.InventoryQueried();
        public static void purchaseProduct(string sku) => GoogleIABManager.PurchaseFailed("purchase of " + sku + " not paid", cUserCanceled);
        public static void consumeProduct(string sku) => GoogleIABManager.ConsumeFailed("nothing owned to consume: " + sku);
    }
}
