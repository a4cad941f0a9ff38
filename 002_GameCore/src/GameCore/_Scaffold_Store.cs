namespace GameCore
{
	internal sealed partial class NoOpBillingProvider { public override void PurchaseProduct(string pId) { throw new System.NotImplementedException(); } public override void QueryInventory() { throw new System.NotImplementedException(); } }
	internal sealed partial class GoogleBillingProvider { public override void PurchaseProduct(string pId) { throw new System.NotImplementedException(); } public override void QueryInventory() { throw new System.NotImplementedException(); } }
	internal sealed partial class AmazonBillingProvider { public override void PurchaseProduct(string pId) { throw new System.NotImplementedException(); } public override void QueryInventory() { throw new System.NotImplementedException(); } }
	internal sealed partial class BillingManager
	{
		void OnInventoryReceived(System.Collections.Generic.List<ProductData> products) { throw new System.NotImplementedException(); }
		void OnProductPurchased(string id) { throw new System.NotImplementedException(); }
		void OnProductPurchaseFailed(string id) { throw new System.NotImplementedException(); }
		void OnProductConsumed(string id) { throw new System.NotImplementedException(); }
		void OnStoreReady() { throw new System.NotImplementedException(); }
		void OnStoreError(string error) { throw new System.NotImplementedException(); }
		internal void RefreshPurchases(string[] ids) { throw new System.NotImplementedException(); }
		internal void QueryInventory() { throw new System.NotImplementedException(); }
		internal void TryToPurchaseProduct(string id) { throw new System.NotImplementedException(); }
		internal void ShowGiftPanel() { throw new System.NotImplementedException(); }
	}
	internal sealed partial class GoogleBillingProvider
	{
		void OnBillingSupported() { throw new System.NotImplementedException(); }
		void OnQueryInventorySucceeded(System.Collections.Generic.List<GooglePurchase> purchases, System.Collections.Generic.List<GoogleSkuInfo> skus) { throw new System.NotImplementedException(); }
		void OnPurchaseSucceeded(GooglePurchase purchase) { throw new System.NotImplementedException(); }
		void OnPurchaseFailed(string error) { throw new System.NotImplementedException(); }
		void OnConsumePurchaseSucceeded(GooglePurchase purchase) { throw new System.NotImplementedException(); }
		void OnConsumePurchaseFailed(string error) { throw new System.NotImplementedException(); }
	}
	internal sealed partial class AmazonBillingProvider
	{
		void OnSdkAvailable(bool isTestMode) { throw new System.NotImplementedException(); }
		void OnItemDataRequestFinished(System.Collections.Generic.List<string> unavailableSkus, System.Collections.Generic.List<AmazonItem> items) { throw new System.NotImplementedException(); }
		void OnPurchaseSuccessful(AmazonReceipt receipt) { throw new System.NotImplementedException(); }
		void OnPurchaseFailed(string reason) { throw new System.NotImplementedException(); }
		void OnPurchaseUpdatesRequestSuccessful(System.Collections.Generic.List<string> revokedSkus, System.Collections.Generic.List<AmazonReceipt> receipts) { throw new System.NotImplementedException(); }
	}
}
