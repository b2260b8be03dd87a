// Stands in for Android Native's GooglePurchaseTemplate: one purchase as Google Play signed it.
public class GooglePurchaseTemplate
{
    public string SKU;
    public string signature;
    public string originalJson;
}
