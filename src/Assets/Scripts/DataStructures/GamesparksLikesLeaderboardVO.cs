/*
 * A plain serializable row of the likes leaderboard; GameSparksLikesLeaderboard holds one as
 * CurrentUser and an array of them as Users.
 */
using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A player in the likes leaderboard.
	/// </summary>
	[Serializable()]
	public class GamesparksLikesLeaderboardVO
	{
		public GamesparksLikesLeaderboardVO() : base() {}

		public string userId { get; set; }
		public bool IsPlayer { get; set; }
		public int rank { get; set; }
		public string userName { get; set; }
		public int houseId { get; set; }
		public int likes { get; set; }
	}
}
