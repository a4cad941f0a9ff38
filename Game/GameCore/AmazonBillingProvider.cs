/*
 * Connects the Amazon in-app purchase plugin to the BillingProvider events. The constructor
 * subscribes to the plugin manager's static events, and each handler turns the plugin's answer
 * into the base class callbacks (StoreReady, InventoryReceived, ProductPurchased,
 * ProductPurchaseFailed). Purchases and inventory queries go out as plugin requests, and their
 * results come back later through those handlers. Dispose removes the same subscriptions, and the
 * finalizer calls it if it has not run yet.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GameCore
{
    internal sealed partial class AmazonBillingProvider : BillingProvider
    {
        private string pendingProductId; // The purchase a failure answers

        public AmazonBillingProvider (string[] pProductIds) : base (pProductIds)
        {
            AmazonIAPManager.onSdkAvailableEvent += OnSdkAvailable;
            AmazonIAPManager.itemDataRequestFinishedEvent += OnItemDataRequestFinished;
            AmazonIAPManager.purchaseSuccessfulEvent += OnPurchaseSuccessful;
            AmazonIAPManager.purchaseFailedEvent += OnPurchaseFailed;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += OnPurchaseUpdatesRequestSuccessful;
        }

        public override void PurchaseProduct (string pId)
        {
            // This is stored before the request starts because the failure event carries only a
            // reason, not a product id. A later purchase overwrites it.
            pendingProductId = pId;
            AmazonIAP.initiatePurchaseRequest (pId);
        }

        // Prices from the item data, ownership from the purchase updates.
        public override void QueryInventory ()
        {
            AmazonIAP.initiateItemDataRequest (ProductIds);
            AmazonIAP.initiatePurchaseUpdatesRequest ();
        }

        void OnSdkAvailable (bool isTestMode)
        {
            available = true;
            IsReady = true;
            if (StoreReady != null)
                StoreReady ();
        }

        void OnItemDataRequestFinished (List<string> unavailableSkus, List<AmazonItem> items)
        {
            List<ProductData> products = new List<ProductData> ();
            foreach (AmazonItem item in items)
                products.Add (new ProductData (item.sku, item.title, item.price, item.description ?? ""));
            if (InventoryReceived != null)
                InventoryReceived (products);
        }

        void OnPurchaseSuccessful (AmazonReceipt receipt)
        {
            if (ProductPurchased != null)
                ProductPurchased (receipt.sku);
        }

        void OnPurchaseFailed (string reason)
        {
            Debug.Log ("AmazonBillingProvider: purchase of " + pendingProductId + " failed: " + reason);
            if (ProductPurchaseFailed != null)
                ProductPurchaseFailed (pendingProductId);
        }

        void OnPurchaseUpdatesRequestSuccessful (List<string> revokedSkus, List<AmazonReceipt> receipts)
        {
            // Each receipt is reported through ProductPurchased, so products restored by
            // QueryInventory reach listeners the same way as a new purchase.
            if (ProductPurchased != null)
                foreach (AmazonReceipt receipt in receipts)
                    ProductPurchased (receipt.sku);
        }

        ~AmazonBillingProvider ()
        {
            if(!IsDisposed) Dispose ();
        }

        public override void Dispose ()
        {
            base.Dispose ();
            
            // The manager events are static and would otherwise keep this provider reachable and
            // still receiving plugin callbacks.
            AmazonIAPManager.onSdkAvailableEvent -= OnSdkAvailable;
            AmazonIAPManager.itemDataRequestFinishedEvent -= OnItemDataRequestFinished;
            AmazonIAPManager.purchaseSuccessfulEvent -= OnPurchaseSuccessful;
            AmazonIAPManager.purchaseFailedEvent -= OnPurchaseFailed;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= OnPurchaseUpdatesRequestSuccessful;
        }
    }
}
