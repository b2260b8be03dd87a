using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A chat message: who sent it, from which house, and whether it went to the house only.
	/// </summary>
	[Serializable()]
	public class ChatMessageVO
	{
		public ChatMessageVO() : base() {}

		public string PlayerName { get; set; }
		public int PlayerHouse { get; set; }
		public string Message { get; set; }
		public bool IsHouse { get; set; }
	}
}
