using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The troops of one kind being trained in a building.
	/// </summary>
	[Serializable()]
	public class TroopTraining
	{
		public TroopTraining() : base() {}

		public int UnitId { get; set; }
		public TroopQueue[] Queue { get; set; }
	}
}
