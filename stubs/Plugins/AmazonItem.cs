/*
 * Stand-in for the Unity Amazon in-app purchasing plug-in's AmazonItem: a product as the store lists it.
 */
public class AmazonItem
{
    public string sku;
    public string title;
    public string price;
    public string description;

    public override string ToString()
    {
        return "<AmazonItem> sku: " + sku + ", title: " + title + ", price: " + price;
    }
}
