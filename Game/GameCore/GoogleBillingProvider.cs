/*
 * Connects the Google Play in-app billing plugin to the BillingProvider events. The constructor
 * attaches handlers to the static GoogleIABManager events and then starts the plugin with the
 * public key. Requests go out through GoogleIAB, and each answer comes back asynchronously to one
 * handler, which raises the matching base-class event. The only state shared between a purchase
 * request and its answer is the pending product id. Dispose removes every handler the constructor
 * attached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    internal sealed partial class GoogleBillingProvider : BillingProvider
    {
        private string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        private string pendingProductId; // The purchase a failure answers
        public GoogleBillingProvider (string[] pProductIds) : base (pProductIds)
        {
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
            // The handlers are attached before init, so an answer to init finds them in place.
            GoogleIAB.init (publicKey);
        }

        public override void PurchaseProduct (string pId)
        {
            // This is stored before the call because the failure callback only receives an error
            // text. Only one purchase is tracked: a second purchase started before the first
            // answers replaces the id.
            pendingProductId = pId;
            GoogleIAB.purchaseProduct (pId);
        }

        public override void QueryInventory ()
        {
            // Asks for the ids the provider was built with. The answer arrives in
            // OnQueryInventorySucceeded.
            GoogleIAB.queryInventory (ProductIds);
        }

        void OnBillingSupported ()
        {
            available = true;
            IsReady = true;
            if (StoreReady != null)
                StoreReady ();
        }

        /// <summary>
        /// Reports the catalogue first and then replays each owned purchase as ProductPurchased, so
        /// listeners know the products before ownership arrives. For example, 3 SKUs and 1 purchase
        /// give one InventoryReceived with 3 products, then one ProductPurchased. A null
        /// description becomes an empty string.
        /// </summary>
        void OnQueryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            List<ProductData> products = new List<ProductData> ();
            foreach (GoogleSkuInfo sku in skus)
                products.Add (new ProductData (sku.productId, sku.title, sku.price, sku.description ?? ""));
            if (InventoryReceived != null)
                InventoryReceived (products);
            if (ProductPurchased != null)
                foreach (GooglePurchase purchase in purchases)
                    ProductPurchased (purchase.productId);
        }

        void OnPurchaseSucceeded (GooglePurchase purchase)
        {
            if (ProductPurchased != null)
                ProductPurchased (purchase.productId);
        }

        /// <summary>
        /// pendingProductId is still null if no purchase was started through PurchaseProduct.
        /// </summary>
        void OnPurchaseFailed (string error)
        {
            Debug.Log ("GoogleBillingProvider: purchase of " + pendingProductId + " failed: " + error);
            if (ProductPurchaseFailed != null)
                ProductPurchaseFailed (pendingProductId);
        }

        void OnConsumePurchaseSucceeded (GooglePurchase purchase)
        {
            if (ProductConsumed != null)
                ProductConsumed (purchase.productId);
        }

        /// <summary>
        /// A consume failure carries no product id, so it can only be reported as a general store
        /// error.
        /// </summary>
        void OnConsumePurchaseFailed (string error)
        {
            if (StoreError != null)
                StoreError (error);
        }

        ~GoogleBillingProvider ()
        {
            // The IsDisposed check keeps Dispose from running a second time after an explicit
            // call.
            if(!IsDisposed) Dispose ();
        }

        public override void Dispose ()
        {
            base.Dispose ();
            GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
        }
    }
}
