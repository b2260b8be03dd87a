#region

using System.Collections.Generic;

#endregion

namespace Zenrorel.Net
{
	/// <summary>
	/// Data exchanged with the server: a bag of keys and values (primitives, lists, dictionaries or nested server data).
	/// </summary>
	public interface IServerData
	{
		/// <summary>
		/// Keys become JSON member names and ServerDataJSONSerializer writes them unescaped.
		/// </summary>
		IDictionary<string, object> Data { get; }
	}
}
