// Stands in for the Facebook SDK for Unity (the static FB entry): there is no Facebook here,
// so the SDK starts but the player is never signed in and every Graph API call answers an error.
using System;

public static class FB
{
    public static bool IsInitialized { get; private set; }

    public static string UserId { get; private set; }

    public static void Init(Action onInitComplete)
    {
        IsInitialized = true;
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    public static void ActivateApp()
    {
    }

    public static void API(string query, HttpMethod method, Action<FBResult> callback)
    {
        if (callback != null)
        {
            callback(new FBResult(null, "not signed in"));
        }
    }
}
