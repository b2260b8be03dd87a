/*
 * A serializable projectile record of plain properties, implementing IItemVO, with no logic.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class ProjectileVO : IItemVO
	{
		public ProjectileVO() : base() { }

		public int id { get; set; }
		public string Prefab { get; set; }
		public int Speed { get; set; }
		public double[] TargetOffset { get; set; }
	}
}
