/*
 * Stand-in for the Unity Android in-app billing plug-in's GoogleIAB calls (the store is a service that
 * is not rebuilt, so it answers unpaid). Every call is answered through GoogleIABManager's events on a
 * later engine frame (PluginEventQueue): init reports billing supported; queryInventory lists each
 * asked sku as a GoogleSkuInfo (title = sku, price "$0.99") and, as purchases, only what Account owns;
 * purchaseProduct fails with "User cancelled" unless Account charges; consumeProduct fails unless
 * Account owns the product. The built-in Account owns nothing and refuses every charge.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    static IGooglePlayAccount s_Account = new UnpaidAccount();

    /// <summary>The store account behind the stand-in; setting null puts back the unpaid one.</summary>
    public static IGooglePlayAccount Account
    {
        get { return s_Account; }
        set { s_Account = value ?? new UnpaidAccount(); }
    }

    public static void init(string publicKey)
    {
        Debug.Log("GoogleIAB (stand-in): init");
        PluginEventQueue.Post(GoogleIABManager.RaiseBillingSupported);
    }

    public static void queryInventory(string[] skus)
    {
        Debug.Log("GoogleIAB (stand-in): queryInventory " + string.Join(", ", skus ?? new string[0]));
        string[] asked = skus == null ? new string[0] : (string[])skus.Clone();
        PluginEventQueue.Post(() =>
        {
            List<GooglePurchase> purchases = new List<GooglePurchase>();
            List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
            foreach (string sku in asked)
            {
                skuInfos.Add(new GoogleSkuInfo { productId = sku, title = sku, price = "$0.99", description = sku });
                if (s_Account.Owns(sku))
                    purchases.Add(PurchaseOf(sku));
            }
            GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos);
        });
    }

    public static void purchaseProduct(string sku)
    {
        Debug.Log("GoogleIAB (stand-in): purchaseProduct " + sku);
        PluginEventQueue.Post(() =>
        {
            if (s_Account.Charge(sku))
                GoogleIABManager.RaisePurchaseSucceeded(PurchaseOf(sku));
            else
                GoogleIABManager.RaisePurchaseFailed("User cancelled");
        });
    }

    public static void consumeProduct(string sku)
    {
        Debug.Log("GoogleIAB (stand-in): consumeProduct " + sku);
        PluginEventQueue.Post(() =>
        {
            if (s_Account.Owns(sku) && s_Account.Consume(sku))
                GoogleIABManager.RaiseConsumePurchaseSucceeded(PurchaseOf(sku));
            else
                GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
        });
    }

    static GooglePurchase PurchaseOf(string sku)
    {
        return new GooglePurchase { productId = sku, orderId = "stand-in-order." + sku, purchaseToken = "stand-in-token." + sku };
    }

    sealed class UnpaidAccount : IGooglePlayAccount
    {
        public bool Owns(string sku) { return false; }
        public bool Charge(string sku) { return false; }
        public bool Consume(string sku) { return false; }
    }
}
