using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A block of a map and what stands on it.
	/// </summary>
	[Serializable()]
	public class MapBlock
	{
		public MapBlock() : base() {}

		public int X { get; set; }
		public int Y { get; set; }
		public bool Path { get; set; }
		public MapBlockBuilding Building { get; set; }
		public MapBlockPit Pit { get; set; }
		public MapBlockRubble Rubble { get; set; }
		public MapBlockTreasure Treasure { get; set; }
		public MapBlockBarbarian Barbarian { get; set; }
	}
}
