// Stands in for Android Native's GoogleProductTemplate: one in-app product as the Play Store lists it.
public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string price;
    public string priceAmountMicros;
    public string priceCurrencyCode;
}
