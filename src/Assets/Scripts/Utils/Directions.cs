using System;
using UnityEngine;

namespace DG.Utils
{
	/// <summary>
	/// Directions on the isometric map. On the grid, North is y - 1, West is x + 1, South is y + 1 and East is x - 1;
	/// on screen North is up-left, West down-left, South down-right and East up-right.
	/// </summary>
	public static class Directions
	{
		[Flags]
		public enum Direction
		{
			None = 0,
			North = 1,
			West = 2,
			South = 4,
			East = 8
		}

		/// <summary>
		/// The direction of a move on screen from one position to another
		/// </summary>
		public static Direction GetDirectionsFromPosition(Vector3 from, Vector3 to)
		{
			float dx = to.x - from.x;
			float dy = to.y - from.y;

			if (dx < 0)
				return dy >= 0 ? Direction.North : Direction.West;

			return dy < 0 ? Direction.South : Direction.East;
		}

		public static Direction GetRandomDirection()
		{
			return (Direction)(1 << UnityEngine.Random.Range(0, 4));
		}
	}
}
