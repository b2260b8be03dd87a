using UnityEngine;

/// <summary>
/// Handles the push notifications (OneSignal) of the game.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Removes the game's notifications from the device once the player is in the game.
    /// </summary>
    public void ClearNotifications()
    {
        OneSignal.ClearOneSignalNotifications();
    }
}
