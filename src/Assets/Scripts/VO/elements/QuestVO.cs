/*
 * A serializable quest record of plain get/set properties, implementing the item, nameable and
 * describable interfaces, with progression values, completed, claimed and new flags, and an Int32
 * reward array.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class QuestVO : IItemVO, INameableItemVO, IDescribabletemVO
	{
		public QuestVO() : base() { }

		public int id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string[] LocalizationKeys { get; set; }
		public float Progression { get; set; }
		public float Value { get; set; }
		public bool Completed { get; set; }
		public bool Claimed { get; set; }
		public bool IsNew { get; set; }
		public Int32[] ResourcesReward { get; set; }
		public string AndroidId { get; set; }
	}
}
