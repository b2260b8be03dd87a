using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A treasure chest on a map block and its reward [gems, gold, food, mana].
	/// </summary>
	[Serializable()]
	public class MapBlockTreasure
	{
		public MapBlockTreasure() : base() {}

		public int[] Reward { get; set; }
	}
}
