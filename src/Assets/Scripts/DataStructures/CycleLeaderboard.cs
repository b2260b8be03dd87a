using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The winners of a cycle.
	/// </summary>
	[Serializable()]
	public class CycleLeaderboard
	{
		public CycleLeaderboard() : base() {}

		public int CycleId { get; set; }
		public string BestPlayerName { get; set; }
		public int BestPlayerHouseId { get; set; }
		public int BestHouseId { get; set; }
	}
}
