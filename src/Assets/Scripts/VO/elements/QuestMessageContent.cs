using System;

namespace DG.VO
{
	/// <summary>
	/// Content of the QUEST_UPDATE message pushed by the server
	/// </summary>
	[Serializable()]
	public class QuestMessageContent
	{
		public QuestMessageContent() : base() { }

		public int id { get; set; }
		public float Progression { get; set; }
		public float Value { get; set; }
		public bool Completed { get; set; }
	}
}
