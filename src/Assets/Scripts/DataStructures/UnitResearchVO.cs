using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The research level of a unit kind, and when its running upgrade ends (UTC seconds).
	/// </summary>
	[Serializable()]
	public class UnitResearchVO
	{
		public UnitResearchVO() : base() {}

		public int Id { get; set; }
		public int Level { get; set; }
		public int EndUpgradeTime { get; set; }
	}
}
