using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The leaderboard of the players, and the player in it.
	/// </summary>
	[Serializable()]
	public class GameSparksUsersLeaderboard
	{
		public GameSparksUsersLeaderboard() : base() {}

		public GamesparksUserLeaderboardVO CurrentUser { get; set; }
		public GamesparksUserLeaderboardVO[] Users { get; set; }
	}
}
