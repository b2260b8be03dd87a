using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The leaderboard of the past cycles.
	/// </summary>
	[Serializable()]
	public class CyclesLeaderboard
	{
		public CyclesLeaderboard() : base() {}

		public CycleLeaderboard[] Cycles { get; set; }
	}
}
