// Stands in for the OneSignal push notification SDK: its log levels, its notification callback and the clearing of
// the notifications shown on the device. No push service is reached: there are no notifications to clear.
using System.Collections.Generic;

public class OneSignal
{
    public enum LOG_LEVEL
    {
    }

    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    public static void ClearOneSignalNotifications()
    {
    }
}
