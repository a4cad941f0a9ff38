/*
 * Abstract store backend that keeps the product ids and the readiness flags, and exposes delegate
 * fields through which results are reported. Subclasses implement purchases and inventory queries;
 * the constructor starts with every flag false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace GameCore
{
	internal abstract class BillingProvider
	{
		public delegate void ProductIdCallback (string pProductId);
		public delegate void NoArgCallback ();
		public delegate void ErrorCallback (string pError);
		
		protected bool IsDisposed;
		protected bool IsReady;
		protected bool available;
		protected string[] ProductIds;

		public Action<List<ProductData>> InventoryReceived;
		public ProductIdCallback ProductPurchased;
		public ProductIdCallback ProductPurchaseFailed;
		public ProductIdCallback ProductConsumed;
		public NoArgCallback StoreReady;
		public ErrorCallback StoreError;
		
		public abstract void PurchaseProduct (string pId);
		public abstract void QueryInventory ();

		/// <summary>
		/// Read-only view of available, which only subclasses can set.
		/// </summary>
		internal bool IsAvailable {
			get {
				return available;
			}
		}

		public BillingProvider (string[] pProductIds)
		{
			IsDisposed = false;
			IsReady = false;
			available = false;
			ProductIds = pProductIds;
		}

		public virtual void Dispose ()
		{
			// Only marks the provider as disposed; subclasses can extend this.
			IsDisposed = true;
		}
	}
}
