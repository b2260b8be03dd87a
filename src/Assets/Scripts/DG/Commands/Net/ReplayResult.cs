/*
 * Data holder for a replay reply: the attacker, the target player with trophies, likes and house,
 * the map, lootable resources, units, both sides' unit researches, the battle result and the
 * replay itself. It has a parameterless constructor and settable properties, and no logic.
 */
using System;

using DG.DataStructures;

namespace DG.Commands.Net
{
	public class ReplayResult
	{
		public ReplayResult()
		{ 	
		}
		
		public String AttackerUserId { get; set; }
		public int AttackerHouseId { get; set; }
		public String TargetUserId { get; set; }
		public Map Map { get; set; }
		public String TargetUserName { get; set; }
		public int TargetUserTrophies { get; set; }
		public int TargetUserHouseId { get; set; }
		public Boolean TargetUserIsLiked { get; set; }
		public int TargetUserLikes { get; set; }
		public int[] LootableResources { get; set; } 
		public UnitData[] Units { get; set; }
		public UnitResearchVO[] UserUnitResearches { get; set; }
		public UnitResearchVO[] TargetUserUnitResearches { get; set; }
		public BattleResult Result { get; set; }
		public Replay Replay { get; set; }
	
	}
}
