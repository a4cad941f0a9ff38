/*
 * Owns the single store provider and routes its events to the game. RefreshPurchases creates a
 * provider for a set of product ids and subscribes to it: Amazon or Google on Android, chosen by
 * the AppSettings market, and NoOpBillingProvider on other platforms. Asking again with the same
 * ids only re-queries the inventory. Inventory goes to InventoryUpdated and StoreManager,
 * purchases go to StoreManager, ProductCallback and PurchaseCompleted, and failures and store
 * errors go to PurchaseFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// This needs a provider, a store that reports itself available, and some network
        /// reachability. If any of these is missing, TryToPurchaseProduct fails at once without
        /// calling the store.
        /// </summary>
        internal bool IsOnline {
            get {
                return provider != null && provider.IsAvailable && Application.internetReachability != NetworkReachability.NotReachable;
            }
        }

        internal void RefreshPurchases (string[] ids)
        {
            // The first call finds no provider and creates one. A later call with the same ids in
            // the same order only re-queries, and only if the store is available. The same ids in
            // a different order count as new ids and replace the provider.
            if (provider == null || !SameIds (ids))
                CreateProvider (ids);
            else if (provider.IsAvailable)
                provider.QueryInventory ();
        }

        // Restore purchases.
        internal void QueryInventory ()
        {
            if (provider != null)
                provider.QueryInventory ();
        }

        internal void TryToPurchaseProduct (string id)
        {
            if (IsOnline)
                provider.PurchaseProduct (id);
            else if (PurchaseFailed != null)
                PurchaseFailed ();
        }

        // The gift page of the store is not part of the game (MainMenuPanel hides its button).
        internal void ShowGiftPanel ()
        {
            Debug.Log ("BillingManager: no gift page in this store");
        }

        bool SameIds (string[] ids)
        {
            // Two null arrays count as the same; a null array and a non-null one count as
            // different.
            if (productIds == null || ids == null)
                return productIds == ids;
            return productIds.SequenceEqual (ids);
        }

        // The provider asks for the products it was made with, so new ids need a new provider.
        void CreateProvider (string[] ids)
        {
            if (provider != null)
                provider.Dispose ();
            productIds = ids;
            if (Application.platform == RuntimePlatform.Android) {
                isAmazonMarket = Singleton<AppSettings>.Instance.IsAmazonMarket;
                if (isAmazonMarket)
                    provider = new AmazonBillingProvider (productIds);
                else
                    provider = new GoogleBillingProvider (productIds);
            } else {
                provider = new NoOpBillingProvider (productIds);
            }
            // Handlers are attached only after the constructor returns, so events raised during
            // construction reach nothing here. The IsAvailable check below covers a store that is
            // ready at once.
            provider.InventoryReceived += OnInventoryReceived;
            provider.ProductPurchased += OnProductPurchased;
            provider.ProductPurchaseFailed += OnProductPurchaseFailed;
            provider.ProductConsumed += OnProductConsumed;
            provider.StoreReady += OnStoreReady;
            provider.StoreError += OnStoreError;
            // A store that is ready at once never reports it.
            if (provider.IsAvailable)
                provider.QueryInventory ();
        }

        void OnInventoryReceived (List<ProductData> pProducts)
        {
            // The latest list replaces the previous one; the two are not merged.
            products = pProducts;
            if (InventoryUpdated != null)
                InventoryUpdated (products);
            Singleton<StoreManager>.Instance.SetProductsInfo (products);
        }

        void OnProductPurchased (string id)
        {
            // StoreManager is told of the purchase before ProductCallback and PurchaseCompleted
            // run.
            Singleton<StoreManager>.Instance.SetProductPurchased (id);
            if (ProductCallback != null)
                ProductCallback (id);
            if (PurchaseCompleted != null)
                PurchaseCompleted ();
        }

        void OnProductPurchaseFailed (string id)
        {
            if (PurchaseFailed != null)
                PurchaseFailed ();
        }

        void OnProductConsumed (string id)
        {
            Singleton<StoreManager>.Instance.SetProductConsumed (id);
        }

        void OnStoreReady ()
        {
            provider.QueryInventory ();
        }

        void OnStoreError (string error)
        {
            Debug.Log ("BillingManager: store error: " + error);
            if (PurchaseFailed != null)
                PurchaseFailed ();
        }

        ~BillingManager ()
        {
            // Without a provider, no handler was ever attached, so there is nothing to remove.
            if (provider == null)
                return;
            provider.InventoryReceived -= OnInventoryReceived;
            provider.ProductPurchased -= OnProductPurchased;
            provider.ProductPurchaseFailed -= OnProductPurchaseFailed;
            provider.ProductConsumed -= OnProductConsumed;
            provider.StoreReady -= OnStoreReady;
            provider.StoreError -= OnStoreError;
        }
    }
}
