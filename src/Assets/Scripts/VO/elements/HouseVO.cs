/*
 * Holds a serializable house record: id, order, and the name, short name and description the item
 * interfaces expose.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class HouseVO : IItemVO, INameableItemVO, IShortNameableItemVO, IDescribabletemVO
	{
		public HouseVO() : base() { }

		public int id { get; set; }
		public int order { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }
		public string Description { get; set; }
	}
}
