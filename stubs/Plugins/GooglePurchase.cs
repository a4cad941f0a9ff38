/*
 * Stand-in for the Unity Android in-app billing plug-in's GooglePurchase: a purchase the store reports.
 */
public class GooglePurchase
{
    public string productId { get; set; }
    public string orderId { get; set; }
    public string purchaseToken { get; set; }

    public override string ToString()
    {
        return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId;
    }
}
