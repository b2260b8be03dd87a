/*
 * Serializable server cycle data: an id, start and end times, reward arrays for players and
 * houses, and leaderboards for both. Player rows carry user id, name, rank, trophies and house id,
 * while house rows carry only a house id.
 */
using System;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class ServerCycleVO
	{
		public ServerCycleVO() : base()  {}

		public int Id { get; set; }
		public int StartTime { get; set; }
		public int EndTime { get; set; }
		public int[] PlayerRewards { get; set; }
		public int[] HouseRewards { get; set; }
		public ServerCyclePlayersLeaderboardVO[] PlayersLeaderboard { get; set; }
		public ServerCycleHousesLeaderboardVO[] HousesLeaderboard { get; set; }
	}
	
	[Serializable()]
	public class ServerCyclePlayersLeaderboardVO
	{
		public ServerCyclePlayersLeaderboardVO() : base() {}
		
		public string UserId { get; set; }
		public string Name { get; set; }
		public int Rank { get; set; }
		public int Trophies { get; set; }
		public int HouseId { get; set; }
	}
	
	[Serializable()]
	public class ServerCycleHousesLeaderboardVO
	{
		public ServerCycleHousesLeaderboardVO() : base() {}
		
		public int HouseId { get; set; }
	}
}
