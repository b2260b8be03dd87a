// Stands in for GameSparks.Core.GS of the GameSparks Unity SDK: the connection state and the device's platform.
namespace GameSparks.Core
{
    public static class GS
    {
        private static readonly GSPlatform platform = new GSPlatform();

        public static GSPlatform GSPlatform
        {
            get { return platform; }
        }

        /// <summary>True while connected to the server stand-in.</summary>
        public static bool Available { get; internal set; } = true;
    }

    /// <summary>The platform the SDK runs on: the game is an Android build.</summary>
    public class GSPlatform
    {
        public string DeviceOS
        {
            get { return "ANDROID"; }
        }

        public string DeviceId
        {
            get { return UnityEngine.SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
