/*
 * A plain serializable row of the players leaderboard, with no logic; GameSparksUsersLeaderboard
 * holds one as CurrentUser and an array of them as Users.
 */
using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A player in the players leaderboard.
	/// </summary>
	[Serializable()]
	public class GamesparksUserLeaderboardVO
	{
		public GamesparksUserLeaderboardVO() : base() {}

		public string userId { get; set; }
		public bool IsPlayer { get; set; }
		public int rank { get; set; }
		public string userName { get; set; }
		public int attacksWon { get; set; }
		public int defensesWon { get; set; }
		public int likes { get; set; }
		public int houseId { get; set; }
		public int trophies { get; set; }
	}
}
