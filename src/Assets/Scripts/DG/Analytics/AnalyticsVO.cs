/*
 * Holds one analytics event: a name plus an Android token and an iOS token, all set by the
 * constructor and still writable afterwards.
 */
namespace DG.Stats
{
    public class AnalyticsVO
    {
        public AnalyticsVO (string name, string adjustAndroidToken, string adjustiOSToken)
        {
            EventName = name;
            AdjustAndroidToken = adjustAndroidToken;
            AdjustiOSToken = adjustiOSToken;
        }

        public string  EventName { get; set; }
        public string  AdjustAndroidToken { get; set; }
        public string  AdjustiOSToken { get; set; }
		
    }
}
