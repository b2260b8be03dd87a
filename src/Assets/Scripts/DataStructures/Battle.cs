using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A battle started by the server: attacker, target and its map, loot and troops, and the attacker's resources after paying.
	/// </summary>
	[Serializable()]
	public class Battle
	{
		public Battle() : base() {}

		public string AttackerUserId { get; set; }
		public int AttackerHouseId { get; set; }
		public string TargetUserId { get; set; }
		public string TargetUserName { get; set; }
		public int TargetUserHouseId { get; set; }
		public int TargetUserTrophies { get; set; }
		public bool TargetUserIsLiked { get; set; }
		public int TargetUserLikes { get; set; }
		public string BattleId { get; set; }
		public int BattleTime { get; set; }
		public Map Map { get; set; }
		public int[] LootableResources { get; set; }
		public UnitResearchVO[] UserUnitResearches { get; set; }
		public UnitResearchVO[] TargetUserUnitResearches { get; set; }
		public UnitData[] Units { get; set; }
		public int[] Resources { get; set; }
	}
}
