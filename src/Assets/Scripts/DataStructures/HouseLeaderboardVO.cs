using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A house in the houses leaderboard.
	/// </summary>
	[Serializable()]
	public class HouseLeaderboardVO
	{
		public HouseLeaderboardVO() : base() {}

		public int HouseId { get; set; }
		public bool IsPlayerHouse { get; set; }
		public int Rank { get; set; }
		public int AttacksWon { get; set; }
		public int DefensesWon { get; set; }
		public int Medals { get; set; }
	}
}
