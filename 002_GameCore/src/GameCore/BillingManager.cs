using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    internal sealed partial class BillingManager : Singleton<BillingManager>
    {
        private BillingProvider provider; // Current manager
        private bool isAmazonMarket;
        private string[] productIds; // The list of product identifiers
        private List<ProductData> products; // The list of products

        public Action<List<ProductData>> InventoryUpdated;
        public Action PurchaseCompleted;
        public Action PurchaseFailed;

        internal BillingProvider.ProductIdCallback ProductCallback;

        internal static string AppBundleId = "com.example.mobileapp";

        internal bool IsOnline {
            get {
                return provider != null && provider.IsAvailable && Application.internetReachability != NetworkReachability.NotReachable;
            }
        }

        ~BillingManager ()
        {
            provider.InventoryReceived -= OnInventoryReceived;
            provider.ProductPurchased -= OnProductPurchased;
            provider.ProductPurchaseFailed -= OnProductPurchaseFailed;
            provider.ProductConsumed -= OnProductConsumed;
            provider.StoreReady -= OnStoreReady;
            provider.StoreError -= OnStoreError;
        }
    }
}
