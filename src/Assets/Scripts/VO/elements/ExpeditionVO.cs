/*
 * Holds a serializable expedition: cost, required hatchery level, time and rewards. Each
 * ExpeditionReward carries only a unit id.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class ExpeditionVO : IItemVO, INameableItemVO
	{
		public ExpeditionVO() : base() { }

		public int id { get; set; }
		public string Name { get; set; }
		public Int32[] Cost { get; set; }
		public int RequiredHatcheryLevel { get; set; }
		public int Time { get; set; }
		public ExpeditionReward[] Rewards { get; set; }
	}

	[Serializable()]
	public class ExpeditionReward
	{
		public ExpeditionReward() : base() { }

		public int UnitId { get; set; }
	}
}
