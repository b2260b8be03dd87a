/*
 * A serializable pit record of plain get/set properties, implementing IItemVO and INameableItemVO,
 * with no logic of its own.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class PitVO : IItemVO, INameableItemVO
	{
		public PitVO() : base() { }

		public int id { get; set; }
		public string Name { get; set; }
		public int ResourceId { get; set; }
		public int Size { get; set; }
		public string SpriteCollection { get; set; }
		public string SpriteName { get; set; }
		public int Time { get; set; }
		public int Type { get; set; }
	}
}
