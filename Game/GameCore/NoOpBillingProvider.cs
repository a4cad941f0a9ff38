using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore
{
    internal sealed partial class NoOpBillingProvider : BillingProvider, IDisposable
    {
        public NoOpBillingProvider (string[] pProductIds) : base (pProductIds)
        {
            available = true;
        }

        // No store on this platform: nothing is sold, so nothing is owned.
        public override void QueryInventory ()
        {
            if (InventoryReceived != null)
                InventoryReceived (new List<ProductData> ());
        }

        // A purchase never succeeds without a store.
        public override void PurchaseProduct (string pId)
        {
            if (ProductPurchaseFailed != null)
                ProductPurchaseFailed (pId);
        }

        ~NoOpBillingProvider ()
        {
            if(!IsDisposed) Dispose ();
        }

        public override void Dispose ()
        {
            base.Dispose ();
        }
    }
}
