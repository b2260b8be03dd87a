using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The leaderboard of the most liked players, and the player in it.
	/// </summary>
	[Serializable()]
	public class GameSparksLikesLeaderboard
	{
		public GameSparksLikesLeaderboard() : base() {}

		public GamesparksLikesLeaderboardVO CurrentUser { get; set; }
		public GamesparksLikesLeaderboardVO[] Users { get; set; }
	}
}
