// Stands in for Android Native's BillingResult: a Google Play billing answer (response 0 is success).
public class BillingResult
{
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }

    public int response { get; private set; }

    public string message { get; private set; }

    public GooglePurchaseTemplate purchase { get; private set; }

    public bool isSuccess
    {
        get { return response == 0; }
    }

    public bool isFailure
    {
        get { return !isSuccess; }
    }
}
