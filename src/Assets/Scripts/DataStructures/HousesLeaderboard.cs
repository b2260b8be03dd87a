using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The leaderboard of the houses, and the player's house in it.
	/// </summary>
	[Serializable()]
	public class HousesLeaderboard
	{
		public HousesLeaderboard() : base() {}

		public HouseLeaderboardVO CurrentHouse { get; set; }
		public HouseLeaderboardVO[] Houses { get; set; }
	}
}
