#region

using System;
using System.Collections.Generic;

#endregion

namespace Zenrorel.Net
{
	/// <summary>
	/// A request to a service of the server, answered with a <typeparamref name="TResponse"/>.
	/// </summary>
	public interface IServerRequest<TSelf, TResponse> where TResponse : IServerResponse
	{
		string ServiceId { get; set; }

		IDictionary<string, object> Data { get; }

		/// <summary>
		/// The answer comes to the callback instead of being returned.
		/// </summary>
		void Send(Action<TResponse> callback);
	}
}
