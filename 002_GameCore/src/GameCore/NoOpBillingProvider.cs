using System;
using UnityEngine;

namespace GameCore
{
    internal sealed partial class NoOpBillingProvider : BillingProvider, IDisposable
    {
        public NoOpBillingProvider (string[] pProductIds) : base (pProductIds)
        {
            available = true;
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
