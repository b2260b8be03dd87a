// Stands in for Android Native's AndroidInAppPurchaseManager (Google Play billing). There is no Play Store here:
// billing never sets up, and every purchase answers unpaid (response 3, billing unavailable). Answers are dispatched at once.
public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    private const int BILLING_UNAVAILABLE = 3;
    private const int ITEM_NOT_OWNED = 8;

    public AndroidInventory inventory = new AndroidInventory();

    public void addProduct(string SKU)
    {
        // the store never sets up, so no product is ever listed
    }

    public void loadStore(string base64EncodedPublicKey)
    {
        dispatch("on_billing_setup_finished", new BillingResult(BILLING_UNAVAILABLE, "Billing service unavailable on device", null));
    }

    public void retrieveProducDetails()
    {
        dispatch("on_retrieve_produc_finished", new BillingResult(BILLING_UNAVAILABLE, "Billing service unavailable on device", null));
    }

    public void purchase(string SKU)
    {
        dispatch("on_product_purchased", new BillingResult(BILLING_UNAVAILABLE, "Billing service unavailable on device: " + SKU + " not paid", null));
    }

    public void consume(string SKU)
    {
        dispatch("on_product_consumed", new BillingResult(ITEM_NOT_OWNED, "Item not owned: " + SKU, null));
    }
}
