using UnityEngine;


namespace GameCore
{
    internal sealed partial class AmazonBillingProvider : BillingProvider
    {
        public AmazonBillingProvider (string[] pProductIds) : base (pProductIds)
        {
            AmazonIAPManager.onSdkAvailableEvent += OnSdkAvailable;
            AmazonIAPManager.itemDataRequestFinishedEvent += OnItemDataRequestFinished;
            AmazonIAPManager.purchaseSuccessfulEvent += OnPurchaseSuccessful;
            AmazonIAPManager.purchaseFailedEvent += OnPurchaseFailed;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += OnPurchaseUpdatesRequestSuccessful;
        }

        ~AmazonBillingProvider ()
        {
            if(!IsDisposed) Dispose ();
        }

        public override void Dispose ()
        {
            base.Dispose ();
            
            AmazonIAPManager.onSdkAvailableEvent -= OnSdkAvailable;
            AmazonIAPManager.itemDataRequestFinishedEvent -= OnItemDataRequestFinished;
            AmazonIAPManager.purchaseSuccessfulEvent -= OnPurchaseSuccessful;
            AmazonIAPManager.purchaseFailedEvent -= OnPurchaseFailed;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= OnPurchaseUpdatesRequestSuccessful;
        }
    }
}
