/*
 * Stores server data in its own dictionary, which starts empty or as a shallow copy of the given
 * entries; Data returns that dictionary itself, not a copy.
 */
#region

using System.Collections.Generic;

#endregion

namespace Zenrorel.Net
{
	public class ServerData : IServerData
	{
		protected IDictionary<string, object> data;

		public ServerData()
		{
			data = new Dictionary<string, object>();
		}

		public ServerData(IDictionary<string, object> data)
		{
			this.data = new Dictionary<string, object>(data);
		}

		public IDictionary<string, object> Data
		{
			get { return data; }
		}
	}
}
