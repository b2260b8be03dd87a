/*
 * Holds a serializable offer with an id, an active flag and triggers.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class OfferVO : IItemVO
	{
		public OfferVO() : base() { }

		public int id { get; set; }
		public bool Active { get; set; }
		// OfferTrigger values
		public Int32[] Triggers { get; set; }
	}
}
