// Stands in for the legacy layer of the GameSparks Unity SDK (GameSparks.GameSparksApi, GameSparksSender):
// requests given as dictionaries, sent to the server stand-in, answered as CustomResponse on a later frame.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks
{
    public static class GameSparksApi
    {
        public static bool isAvailable
        {
            get { return GS.Available; }
        }

        public static void disconnect()
        {
            GS.Available = false;
        }

        /// <summary>Connects on a later frame.</summary>
        public static void beginConnect()
        {
            UnityEngine.Host.Later(() => GS.Available = true);
        }

        public static GameSparksSender getSender(IDictionary<string, object> data)
        {
            return new GameSparksSender(data);
        }

        public static GameSparksSender deviceAuthenticationRequest()
        {
            return getSender(new Dictionary<string, object>
            {
                { "@class", ".DeviceAuthenticationRequest" },
                { "deviceId", GS.GSPlatform.DeviceId },
                { "deviceOS", GS.GSPlatform.DeviceOS }
            });
        }

        public static GameSparksSender authenticationRequest(string userName, string password)
        {
            return getSender(new Dictionary<string, object> { { "@class", ".AuthenticationRequest" }, { "userName", userName }, { "password", password } });
        }

        public static GameSparksSender registrationRequest(string userName, string password, string displayName)
        {
            return getSender(new Dictionary<string, object> { { "@class", ".RegistrationRequest" }, { "userName", userName }, { "password", password }, { "displayName", displayName } });
        }

        public static GameSparksSender accountDetailsRequest()
        {
            return getSender(new Dictionary<string, object> { { "@class", ".AccountDetailsRequest" } });
        }
    }

    public class GameSparksSender
    {
        private readonly GSRequestData request;

        private readonly GSRequestData scriptData = new GSRequestData();

        public GameSparksSender(IDictionary<string, object> data)
        {
            request = new GSRequestData();
            foreach (var pair in data)
            {
                request.Add(pair.Key, pair.Value);
            }
        }

        public void addScriptData(string key, object value)
        {
            scriptData.Add(key, value);
            request.AddObject("scriptData", scriptData);
        }

        /// <summary>Sends the request; the callback gets the answer on a later frame.</summary>
        public void sendAsync(Action<CustomResponse> callback)
        {
            GameSparksServer.Send(request.JSON, answer =>
            {
                if (callback != null)
                {
                    callback(new CustomResponse(answer));
                }
            });
        }
    }
}
