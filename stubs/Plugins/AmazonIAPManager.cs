/*
 * Stand-in for the Unity Amazon in-app purchasing plug-in's AmazonIAPManager: the events the game
 * subscribes to. The AmazonIAP stand-in raises them on a later engine frame. The real SDK announces
 * itself once at start; here each handler added to onSdkAvailableEvent is told on the next frame,
 * with false (not the sandbox test mode), so a handler is never missed whenever the game subscribes.
 */
using System;
using System.Collections.Generic;

public static class AmazonIAPManager
{
    static Action<bool> s_SdkAvailable;

    public static event Action<bool> onSdkAvailableEvent
    {
        add
        {
            s_SdkAvailable += value;
            PluginEventQueue.Post(() =>
            {
                if (value != null && s_SdkAvailable != null && Array.IndexOf(s_SdkAvailable.GetInvocationList(), value) >= 0)
                    value(false);
            });
        }
        remove { s_SdkAvailable -= value; }
    }

    public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;

    internal static void RaiseItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> items)
    {
        if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailableSkus, items);
    }

    internal static void RaisePurchaseSuccessful(AmazonReceipt receipt)
    {
        if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(receipt);
    }

    internal static void RaisePurchaseFailed(string reason)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
    }

    internal static void RaisePurchaseUpdatesRequestSuccessful(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        if (purchaseUpdatesRequestSuccessfulEvent != null) purchaseUpdatesRequestSuccessfulEvent(revokedSkus, receipts);
    }
}
