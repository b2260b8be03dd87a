/*
 * Turns a GameSparks response into the project's IServerResponse by reading either its error block
 * or its script data, then assigns all five properties once at the end.
 */
#region

using GameSparks.Core;

#endregion

namespace Zenrorel.Net
{
	public class GameSparksServerResponse : IServerResponse
	{
		public GameSparksServerResponse(GSTypedResponse response)
		{
			var requestId = string.Empty;
			var success = false;
			var originalData = string.Empty;
			IServerData data = new ServerData();
			var message = string.Empty;
			if (response.HasErrors)
			{
				// The "error" entry becomes the message if present; otherwise the whole error JSON
				// does, and Success stays false with an empty RequestId and Data.
				if (response.Errors.ContainsKey("error"))
				{
					message = response.Errors.GetString("error");
				}
				else
				{
					message = response.Errors.JSON;
				}
			}
			else
			{
				requestId = response.BaseData.GetString("requestId");
				var gsSuccess = response.ScriptData.GetBoolean("Success");
				// Comparing with true means a missing Success value counts as failure.
				success = gsSuccess == true;
				originalData = response.JSONString;
				// Without a "Data" object, Data remains the empty ServerData created above rather
				// than null.
				var gsData = response.ScriptData.GetObject("Data");
				if (gsData != null)
				{
					data = GameSparksServerRequest.ToServerRequestData(gsData);
				}

				message = response.ScriptData.GetString("Message");
			}

			RequestId = requestId;
			Success = success;
			OriginalData = originalData;
			Data = data;
			Message = message;
		}

		public string RequestId { get; private set; }

		public bool Success { get; private set; }

		public string OriginalData { get; private set; }

		/// <summary>
		/// Gets the data associated with the response.
		/// </summary>
		public IServerData Data { get; private set; }

		public string Message { get; private set; }
	}
}
