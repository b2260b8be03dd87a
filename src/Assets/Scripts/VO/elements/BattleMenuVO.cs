/*
 * Holds one battle menu entry as a serializable record: id, name, map id, locked and completed
 * flags, and lootable resources.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class BattleMenuVO : IItemVO, INameableItemVO
	{
		public BattleMenuVO() : base() { }

		public int id { get; set; }
		public string Name { get; set; }
		public string MapId { get; set; }
		public bool Locked { get; set; }
		public bool Completed { get; set; }
		public Int32[] LootableResources { get; set; }
	}
}
