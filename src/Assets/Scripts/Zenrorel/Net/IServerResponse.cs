namespace Zenrorel.Net
{
	/// <summary>
	/// Answer of the server to a request.
	/// </summary>
	public interface IServerResponse
	{
		/// <summary>
		/// GameSparksServerResponse leaves this empty, not null, when the answer has errors.
		/// </summary>
		string RequestId { get; }

		/// <summary>
		/// Gets the data associated with the response.
		/// </summary>
		IServerData Data { get; }
	}
}
