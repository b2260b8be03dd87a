using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A count of units of one kind.
	/// </summary>
	[Serializable()]
	public class UnitData
	{
		public UnitData() : base() {}

		public int Id { get; set; }
		public int Count { get; set; }
	}
}
