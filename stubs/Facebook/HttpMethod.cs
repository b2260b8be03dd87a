// Stands in for the Facebook SDK's HttpMethod (the verb of a Graph API call).
public enum HttpMethod
{
    GET
}
