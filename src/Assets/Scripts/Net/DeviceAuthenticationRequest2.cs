/*
 * Extends the GameSparks device authentication request with chainable setters that write deviceId
 * and deviceOS strings into the request data and return the same instance.
 */
using GameSparks.Api.Requests;

namespace Zenrorel.Net
{
    public class DeviceAuthenticationRequest2 : DeviceAuthenticationRequest
    {
        public DeviceAuthenticationRequest2() : base()
        {
        }

        public DeviceAuthenticationRequest SetDeviceId(string deviceId)
        {
            request.AddString("deviceId", deviceId);
            return this;
        }

        public DeviceAuthenticationRequest SetDeviceOS(string deviceOS)
        {
            request.AddString("deviceOS", deviceOS);
            return this;
        }
    }
}
