using UnityEngine;

namespace DG.Utils
{
	/// <summary>
	/// Seeded random numbers: two generators with the same seed give the same numbers (replays, both players' views).
	/// </summary>
	public class Random
	{
		private System.Random random;

		public Random(int seed)
		{
			random = new System.Random(seed);
		}

		/// <summary>
		/// A number from min (included) to max (excluded)
		/// </summary>
		public int Next(int min, int max)
		{
			return random.Next(min, max);
		}

		/// <summary>
		/// A point on the perimeter of the ellipse of half-axes a (x) and b (y), centred on 0
		/// </summary>
		public Vector2 NextPointOnEllipsePerimeter(float a, float b)
		{
			double angle = random.NextDouble() * 2 * System.Math.PI;
			return new Vector2(a * (float)System.Math.Cos(angle), b * (float)System.Math.Sin(angle));
		}
	}
}
