/*
 * Builds a GameSparks device authentication request through chained setters that each return this
 * wrapper, then sends it and converts the reply into a GameSparksServerResponse.
 */
#region

using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

#endregion

namespace Zenrorel.Net
{
	public class GameSparksDeviceAuthenticationServerRequest : IServerRequest<GameSparksDeviceAuthenticationServerRequest, GameSparksServerResponse>
	{
		private DeviceAuthenticationRequest2 deviceAuthenticationRequest;

		public GameSparksDeviceAuthenticationServerRequest()
		{
			deviceAuthenticationRequest = new DeviceAuthenticationRequest2();
		    // The request is marked durable at construction, before any setter runs.
		    deviceAuthenticationRequest.SetDurable(true);
		}

		public string ServiceId { get; set; }

		public IDictionary<string, object> Data
		{
			get { return deviceAuthenticationRequest.JSONData; }
		}

		public GameSparksDeviceAuthenticationServerRequest SetDeviceId(string value)
		{
			deviceAuthenticationRequest.SetDeviceId(value);
			return this;
		}

		public GameSparksDeviceAuthenticationServerRequest SetDeviceOS(string value)
		{
			deviceAuthenticationRequest.SetDeviceOS(value);
			return this;
		}

		public GameSparksDeviceAuthenticationServerRequest SetScriptData(IServerRequestData value)
		{
			// Script data passes through GameSparksServerRequest.ToGSRequestData, so nested
			// IServerData becomes nested GameSparks objects.
			deviceAuthenticationRequest.SetScriptData(GameSparksServerRequest.ToGSRequestData(value));
			return this;
		}

		public void Send(System.Action<GameSparksServerResponse> callback)
		{
			// 30 is passed as the SDK's timeout argument; the caller's callback receives only the
			// wrapped response.
			deviceAuthenticationRequest.Send(gameSparksResponse => {
				callback(new GameSparksServerResponse(gameSparksResponse)); 
				}, 30);
		}
	}
}
