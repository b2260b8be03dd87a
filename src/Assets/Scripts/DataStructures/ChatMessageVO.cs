using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A chat message: who sent it and what it says.
	/// </summary>
	[Serializable()]
	public class ChatMessageVO
	{
		public ChatMessageVO() : base() {}

		public string PlayerName { get; set; }
		public string Message { get; set; }
	}
}
