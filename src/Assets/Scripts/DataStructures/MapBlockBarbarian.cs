using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A barbarian camp on a map block: its level and reward [gems, gold, food, mana].
	/// </summary>
	[Serializable()]
	public class MapBlockBarbarian
	{
		public MapBlockBarbarian() : base() {}

		public int Level { get; set; }
		public int[] Reward { get; set; }
	}
}
