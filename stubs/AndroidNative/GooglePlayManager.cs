// Stands in for Android Native's GooglePlayManager (Google Play Games services): no Google Play here, so no native screen opens.
using System;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public void showAchievementsUI()
    {
        Console.WriteLine("GooglePlayManager: no Google Play Games on this device, achievements not shown");
    }
}
