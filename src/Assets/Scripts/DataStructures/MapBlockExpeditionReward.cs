using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The reward of an expedition: the unit hatched.
	/// </summary>
	[Serializable()]
	public class MapBlockExpeditionReward
	{
		public MapBlockExpeditionReward() : base() {}

		public int UnitId { get; set; }
	}
}
