using System;

namespace DG.VO
{
	/// <summary>
	/// A message pushed by the server: its type and its content (JSON)
	/// </summary>
	[Serializable()]
	public class MessageVO
	{
		public MessageVO() : base() { }

		public ServiceMessageType Type { get; set; }
		public object Data { get; set; }
	}
}
