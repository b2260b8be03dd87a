/*
 * Holds a serializable path with an id and its visuals, each PathVisual carrying an array of
 * sprite names.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class PathVO : IItemVO
	{
		public PathVO() : base() { }

		public int id { get; set; }
		public PathVisual[] Visuals { get; set; }
	}

	[Serializable()]
	public class PathVisual
	{
		public PathVisual() : base() { }

		// One sprite name by rotation
		public string[] Sprites { get; set; }
	}
}
