/*
 * Base for requests built by chaining SetAttribute calls and then sent with Send, whose callback
 * receives the typed response. Subclasses decide how attributes are stored, how they appear
 * through Data, and how the request reaches the service named by ServiceId.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Zenrorel.Net
{
	/// <summary>
	/// A request whose attributes are set one by one before it is sent.
	/// </summary>
	public abstract class ServerRequest<TSelf, TResponse> : IServerRequest<TSelf, TResponse> where TSelf : ServerRequest<TSelf, TResponse> where TResponse : IServerResponse
	{
		public string ServiceId { get; set; }

		public abstract IDictionary<string, object> Data { get; }

		/// <summary>
		/// Returning TSelf keeps the concrete request type through a chain, as in
		/// request.SetAttribute("a", 1).SetAttribute("b", "x").Send(callback).
		/// </summary>
		public abstract TSelf SetAttribute(string key, IServerRequestData value);

		public abstract TSelf SetAttribute(string key, int value);

		public abstract TSelf SetAttribute(string key, IList<IServerRequestData> value);

		public abstract TSelf SetAttribute(string key, IList<int> value);

		public abstract TSelf SetAttribute(string key, IList<long> value);

		public abstract TSelf SetAttribute(string key, IList<string> value);

		public abstract TSelf SetAttribute(string key, long value);

		public abstract TSelf SetAttribute(string key, string value);

		public abstract void Send(Action<TResponse> callback);
	}
}
