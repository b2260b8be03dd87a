// Stands in for the request classes of the GameSparks Unity SDK (GameSparks.Api.Requests) that the game sends.
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest")
        {
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            request.Add("eventKey", eventKey);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            request.Add(key, value);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, int value)
        {
            request.Add(key, value);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            request.Add(key, value);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, GSRequestData value)
        {
            request.AddObject(key, value);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, List<GSData> value)
        {
            var list = new List<object>();
            foreach (var item in value)
            {
                list.Add(item.BaseData);
            }
            request.Add(key, list);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, List<int> value)
        {
            request.Add(key, value);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, List<long> value)
        {
            request.Add(key, value);
            return this;
        }

        public LogEventRequest SetEventAttribute(string key, List<string> value)
        {
            request.Add(key, value);
            return this;
        }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
        {
        }
    }
}
