// Stands in for the AdColony helper script of the AdColonyHelper prefab (rewarded video ads).
// No ad network is reached: no video ad is available.
using System;
using UnityEngine;

public class AdColonyHelper : MonoBehaviour
{
    public static bool IsVideoAvailable()
    {
        return false;
    }

    /// <summary>Plays a video ad; onFinished tells whether it was watched to the end.</summary>
    public static void ShowVideo(Action<bool> onFinished)
    {
        onFinished(false);
    }
}
