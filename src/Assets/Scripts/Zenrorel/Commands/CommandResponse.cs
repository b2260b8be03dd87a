/*
 * Wraps a server response and exposes its request id, its data, and that data serialized back to
 * JSON text.
 */
using Zenrorel.Net;

namespace Zenrorel.Commands
{
	public class CommandResponse
	{
		IServerResponse response;
		string originalData;

		public CommandResponse(IServerResponse response)
		{
			this.response = response;
		}

		public string RequestId
		{
			get  { return response.RequestId; }
		}

		public string OriginalData
		{
			get 
			{ 
				// Serializes once on first read and returns the cached string after that.
				if (this.originalData == null) 
					this.originalData = new ServerDataJSONSerializer().Serialize(response.Data);
				return this.originalData;
			}
		}

		public IServerData Data
		{
			get { return response.Data; }
		}
	}
}
