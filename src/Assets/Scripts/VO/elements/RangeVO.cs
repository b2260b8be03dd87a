/*
 * Serializable range data: an id plus an array of blocks, each an integer X and Y pair.
 */
using System;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class RangeVO : IItemVO
	{
		public RangeVO() : base() { }

		
		public int id { get; set; }
		public RangeBlock[] Blocks { get; set; }
	}

	[Serializable()]
	public class RangeBlock
	{
		public RangeBlock() : base() { }

		public int X { get; set; }
		public int Y { get; set; }
	}
}
