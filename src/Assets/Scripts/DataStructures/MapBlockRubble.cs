using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A rubble on a map block.
	/// </summary>
	[Serializable()]
	public class MapBlockRubble
	{
		public MapBlockRubble() : base() {}

		public int Id { get; set; }
	}
}
