/*
 * Stand-in for the Unity Amazon in-app purchasing plug-in's AmazonReceipt: a purchase the store reports.
 */
public class AmazonReceipt
{
    public string sku;
    public string token;

    public override string ToString()
    {
        return "<AmazonReceipt> sku: " + sku + ", token: " + token;
    }
}
