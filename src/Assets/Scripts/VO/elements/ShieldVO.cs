/*
 * Serializable shield item with a price, whose Name, Description and ShortDescription are keys
 * translated by the shared interface extensions.
 */
using System;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class ShieldVO : IDescribabletemVO, IItemVO, INameableItemVO, IShortDescribabletemVO
	{
		public ShieldVO() : base() { }

		public int id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string ShortDescription { get; set; }
		
		public int Price { get; set; }
	}
}
