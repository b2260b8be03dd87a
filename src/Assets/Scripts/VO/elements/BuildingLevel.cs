/*
 * Holds the stats of one building level as a serializable record, kept in BuildingVO.Levels:
 * combat values, capacity, protection, construction time, required stronghold level and cost.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class BuildingLevel
	{
		public BuildingLevel() : base() { }

		public int Health { get; set; }
		public int Damage { get; set; }
		public double Rate { get; set; }
		public double AttackDelay { get; set; }
		public int DetectionRange { get; set; }
		public int AttackRange { get; set; }
		public int BlindRange { get; set; }
		public int Capacity { get; set; }
		public float Protection { get; set; }
		public int ConstructionTime { get; set; }
		public int requiredStrongholdLevel { get; set; }
		public Int32[] Cost { get; set; }
	}
}
