// Stands in for the Google Play Games services of the Android Native plug-in (sign-in and achievements).
// Nobody is signed in: Connect answers false unless a test sets PlayerId itself.
using System;

public static class GooglePlayConnection
{
    /// <summary>The signed-in player's id; null when nobody is signed in.</summary>
    public static string PlayerId { get; set; }

    public static void Connect(Action<bool> onResult)
    {
        onResult(PlayerId != null);
    }

    public static void Disconnect()
    {
        PlayerId = null;
    }

    /// <summary>
    /// Reports nothing here, unlike the plug-in, which sends the progress to Google Play.
    /// </summary>
    public static void ReportAchievement(string achievementId, float percent)
    {
    }
}
