/*
 * Stand-in for the Unity Amazon in-app purchasing plug-in's AmazonIAP calls (the store is a service
 * that is not rebuilt, so it answers unpaid). Every call is answered through AmazonIAPManager's events
 * on a later engine frame (PluginEventQueue): an item data request lists each asked sku as an
 * AmazonItem (title = sku, price "$0.99") with no unavailable skus; a purchase fails with "FAILED"
 * unless Account charges; a purchase updates request reports a receipt for each sku Account owns and
 * no revoked skus. The built-in Account owns nothing and refuses every charge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AmazonIAP
{
    static IAmazonAccount s_Account = new UnpaidAccount();

    /// <summary>The store account behind the stand-in; setting null puts back the unpaid one.</summary>
    public static IAmazonAccount Account
    {
        get { return s_Account; }
        set { s_Account = value ?? new UnpaidAccount(); }
    }

    public static void initiateItemDataRequest(string[] skus)
    {
        Debug.Log("AmazonIAP (stand-in): initiateItemDataRequest " + string.Join(", ", skus ?? new string[0]));
        string[] asked = skus == null ? new string[0] : (string[])skus.Clone();
        PluginEventQueue.Post(() =>
        {
            List<AmazonItem> items = asked.Select(sku => new AmazonItem { sku = sku, title = sku, price = "$0.99", description = sku }).ToList();
            AmazonIAPManager.RaiseItemDataRequestFinished(new List<string>(), items);
        });
    }

    public static void initiatePurchaseRequest(string sku)
    {
        Debug.Log("AmazonIAP (stand-in): initiatePurchaseRequest " + sku);
        PluginEventQueue.Post(() =>
        {
            if (s_Account.Charge(sku))
                AmazonIAPManager.RaisePurchaseSuccessful(ReceiptOf(sku));
            else
                AmazonIAPManager.RaisePurchaseFailed("FAILED");
        });
    }

    public static void initiatePurchaseUpdatesRequest()
    {
        Debug.Log("AmazonIAP (stand-in): initiatePurchaseUpdatesRequest");
        PluginEventQueue.Post(() =>
        {
            List<AmazonReceipt> receipts = (s_Account.OwnedSkus() ?? Enumerable.Empty<string>()).Select(ReceiptOf).ToList();
            AmazonIAPManager.RaisePurchaseUpdatesRequestSuccessful(new List<string>(), receipts);
        });
    }

    static AmazonReceipt ReceiptOf(string sku)
    {
        return new AmazonReceipt { sku = sku, token = "stand-in-token." + sku };
    }

    sealed class UnpaidAccount : IAmazonAccount
    {
        public IEnumerable<string> OwnedSkus() { return Enumerable.Empty<string>(); }
        public bool Charge(string sku) { return false; }
    }
}
