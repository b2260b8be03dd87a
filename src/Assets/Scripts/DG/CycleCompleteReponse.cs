using System;

namespace DG
{
	/// <summary>
	/// What the player carries over when a cycle completes, and the seconds left before the next cycle starts.
	/// </summary>
	[Serializable()]
	public class CycleCompleteReponse
	{
		public CycleCompleteReponse() : base() {}

		public int RemainingTime { get; set; }
		public int[] Resources { get; set; }
		public int PVEsCount { get; set; }
		public int WorkersCount { get; set; }
		public int QuestsCount { get; set; }
		public int LikesCount { get; set; }
	}
}
