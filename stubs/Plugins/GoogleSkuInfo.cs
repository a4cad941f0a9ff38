/*
 * Stand-in for the Unity Android in-app billing plug-in's GoogleSkuInfo: a product as the store lists it.
 */
public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string title { get; set; }
    public string price { get; set; }
    public string description { get; set; }

    public override string ToString()
    {
        return "<GoogleSkuInfo> productId: " + productId + ", title: " + title + ", price: " + price;
    }
}
