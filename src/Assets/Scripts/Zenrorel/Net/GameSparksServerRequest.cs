/*
 * Wraps a GameSparks LogEventRequest with event key "ServiceR", so each call is sent as event
 * attributes set through typed SetAttribute overloads that return this for chaining. The static
 * converters translate between the project's IServerData trees and GameSparks GSData in both
 * directions, and the response and device authentication classes reuse them. Send hands the reply
 * to the caller as a GameSparksServerResponse.
 */
#region

using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;

#endregion

namespace Zenrorel.Net
{
	public class GameSparksServerRequest : ServerRequest<GameSparksServerRequest, GameSparksServerResponse>
	{
		private LogEventRequest logEventRequest;

		private string serviceId;

		public GameSparksServerRequest()
		{
			logEventRequest = new LogEventRequest().SetEventKey("ServiceR");
			logEventRequest.SetDurable(true);
		}

		public GameSparksServerRequest(string serviceId)
			: this()
		{
			// Chaining to the parameterless constructor creates the event request before ServiceId
			// is assigned.
			ServiceId = serviceId;
		}

		public override IDictionary<string, object> Data
		{
			get { return logEventRequest.JSONData; }
		}

		public override GameSparksServerRequest SetAttribute(string key, IServerRequestData value)
		{
			logEventRequest.SetEventAttribute(key, ToGSRequestData(value));
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, int value)
		{
			logEventRequest.SetEventAttribute(key, value);
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, IList<IServerRequestData> value)
		{
			// Each element is converted separately, so a list of three IServerData values becomes
			// a List<GSData> of three objects.
			var attribute = new List<GSData>();
			for (var i = 0; i < value.Count; i++)
			{
				attribute.Add(ToGSRequestData(value[i]));
			}
			logEventRequest.SetEventAttribute(key, attribute);
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, IList<int> value)
		{
			// The IList overloads copy the values into a concrete List<T> before handing them to
			// the event.
			logEventRequest.SetEventAttribute(key, new List<int>(value));
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, IList<long> value)
		{
			logEventRequest.SetEventAttribute(key, new List<long>(value));
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, IList<string> value)
		{
			logEventRequest.SetEventAttribute(key, new List<string>(value));
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, long value)
		{
			logEventRequest.SetEventAttribute(key, value);
			return this;
		}

		public override GameSparksServerRequest SetAttribute(string key, string value)
		{
			logEventRequest.SetEventAttribute(key, value);
			return this;
		}

		public static GSRequestData ToGSRequestData(IServerData serverRequestData)
		{
			return ParseServerData(serverRequestData);
		}

		/// <summary>
		/// Recurses on nested IServerData values: {"a":1,"b":{"c":2}} adds a with Add and adds b
		/// with AddObject, holding its own converted c. Any other value is added unchanged.
		/// </summary>
		private static GSRequestData ParseServerData(IServerData serverRequestData)
		{
			var gsRequestData = new GSRequestData();
			foreach (var pair in serverRequestData.Data)
			{
				var data = pair.Value as IServerData;
				if (data != null)
				{
					gsRequestData.AddObject(pair.Key, ParseServerData(data));
				}
				else
				{
					gsRequestData.Add(pair.Key, pair.Value);
				}
			}

			return gsRequestData;
		}

		public static IServerRequestData ToServerRequestData(GSData gsRequestData)
		{
			return ParseGSServerData(gsRequestData);
		}

		/// <summary>
		/// Mirror of ParseServerData: nested GSData becomes a nested ServerRequestData, and
		/// anything else is copied under its key.
		/// </summary>
		private static IServerRequestData ParseGSServerData(GSData gsRequestData)
		{
			IServerRequestData serverRequestData = new ServerRequestData();
			foreach (var pair in gsRequestData.BaseData)
			{
				var data = pair.Value as GSData;
				if (data != null)
				{
					serverRequestData.AddObject(pair.Key, ParseGSServerData(data));
				}
				else
				{
					serverRequestData.Add(pair.Key, pair.Value);
				}
			}

			return serverRequestData;
		}

		public override void Send(System.Action<GameSparksServerResponse> callback)
		{
			// The timeout argument of 30 matches the device authentication request.
			logEventRequest.Send(gameSparksResponse => callback(new GameSparksServerResponse(gameSparksResponse)), 30);
		}
	}
}
