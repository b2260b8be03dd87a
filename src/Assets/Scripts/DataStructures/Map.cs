using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A dungeon map: its blocks and size, and the number of workers living in it.
	/// </summary>
	[Serializable()]
	public class Map
	{
		public Map() : base() {}

		public MapBlock[] Blocks { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public int Workers { get; set; }
	}
}
