using System;
using System.Collections.Generic;
using Zenrorel.Net;

namespace DG.DataStructures
{
	/// <summary>
	/// The result of a battle: who fought, trophies, loot [gems, gold, food, mana] and the units of both sides.
	/// The *UnitsSet lists are the units counted during the battle, the *Units arrays the units as the server gives them.
	/// </summary>
	[Serializable()]
	public class BattleResult
	{
		public BattleResult() : base()
		{
			// One slot per Resource value. Arrays and lists start non-null so that ToServerData
			// and Reset work on a fresh object; the *Units arrays stay null.
			AttackerLootedResources = new int[(int)Resource.NumberOfEnums];
			DefenserLootedResources = new int[(int)Resource.NumberOfEnums];
			LootableResources = new int[(int)Resource.NumberOfEnums];
			AttackerUnitsSet = new List<BattleResultUnit>();
			DefenserUnitsSet = new List<BattleResultUnit>();
		}

		public string BattleId { get; set; }
		public string AttackerId { get; set; }
		public string AttackerName { get; set; }
		public int AttackerHouseId { get; set; }
		public int AttackerTrophies { get; set; }
		public int AttackerEarnedTrophies { get; set; }
		public string DefenderName { get; set; }
		public int DefenderTrophies { get; set; }
		public int DefenderEarnedTrophies { get; set; }
		public int BattleTime { get; set; }
		public bool IsVictory { get; set; }
		public bool HasReplay { get; set; }
		public bool IsDefenderNew { get; set; }
		public int[] LootableResources { get; set; }
		public int[] AttackerLootedResources { get; set; }
		public int[] DefenserLootedResources { get; set; }
		public BattleResultUnit[] AttackerUnits { get; set; }
		public BattleResultUnit[] DefenserUnits { get; set; }
		public List<BattleResultUnit> AttackerUnitsSet { get; set; }
		public List<BattleResultUnit> DefenserUnitsSet { get; set; }

		/// <summary>
		/// Clears the units, the loot and the outcome, for a new battle.
		/// </summary>
		public void Reset()
		{
			// The lists are cleared in place, so anyone holding these list references sees them
			// empty too.
			AttackerUnitsSet.Clear();
			DefenserUnitsSet.Clear();
			AttackerUnits = null;
			DefenserUnits = null;
			// New arrays are made, not zeroed in place, so a caller still holding an old array
			// keeps the old loot.
			AttackerLootedResources = new int[(int)Resource.NumberOfEnums];
			DefenserLootedResources = new int[(int)Resource.NumberOfEnums];
			LootableResources = new int[(int)Resource.NumberOfEnums];
			AttackerEarnedTrophies = 0;
			DefenderEarnedTrophies = 0;
			IsVictory = false;
			HasReplay = false;
			IsDefenderNew = false;
		}

		/// <summary>
		/// Keeps the order of the units; an empty list gives an empty list.
		/// </summary>
		IList<IServerRequestData> ComputeServerDataList(IList<BattleResultUnit> units)
		{
			IList<IServerRequestData> list = new List<IServerRequestData>();
			for (int i = 0, l = units.Count; i < l; i++)
			{
				list.Add(units[i].ToServerData());
			}
			return list;
		}

		/// <summary>
		/// The result as sent to the server; the units are the ones counted during the battle.
		/// </summary>
		public IServerRequestData ToServerData()
		{
			ServerRequestData rValue = new ServerRequestData();
			rValue.AddString("BattleId", BattleId);
			rValue.AddString("AttackerId", AttackerId);
			rValue.AddString("AttackerName", AttackerName);
			rValue.AddNumber("AttackerHouseId", AttackerHouseId);
			rValue.AddNumber("AttackerTrophies", AttackerTrophies);
			rValue.AddString("DefenderName", DefenderName);
			rValue.AddNumber("DefenderTrophies", DefenderTrophies);
			rValue.AddNumber("BattleTime", BattleTime);
			rValue.AddBoolean("IsVictory", IsVictory);
			rValue.AddNumberList("LootableResources", LootableResources);
			rValue.AddNumberList("AttackerLootedResources", AttackerLootedResources);
			// The lists counted during the battle are sent under the "AttackerUnits" and
			// "DefenserUnits" keys, not the arrays of those names; both arrays may be null here.
			rValue.AddObjectList("AttackerUnits", ComputeServerDataList(AttackerUnitsSet));
			rValue.AddObjectList("DefenserUnits", ComputeServerDataList(DefenserUnitsSet));
			return rValue;
		}
	}
}
