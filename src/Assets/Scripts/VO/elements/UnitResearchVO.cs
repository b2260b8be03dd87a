using System;

namespace DG.VO
{
	[Serializable()]
	public class UnitResearchVO
	{
		public UnitResearchVO() : base() { }

		public int Id { get; set; }
		public int Level { get; set; }
		public int EndUpgradeTime { get; set; }
	}
}
