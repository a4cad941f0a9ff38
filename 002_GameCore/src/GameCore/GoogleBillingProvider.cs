using UnityEngine;

namespace GameCore
{
    internal sealed partial class GoogleBillingProvider : BillingProvider
    {
        private string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        public GoogleBillingProvider (string[] pProductIds) : base (pProductIds)
        {
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
        }

        ~GoogleBillingProvider ()
        {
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
