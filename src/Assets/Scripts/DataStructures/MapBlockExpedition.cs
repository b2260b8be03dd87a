using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The expedition running in a hatchery: its id, end time (UTC seconds) and reward.
	/// </summary>
	[Serializable()]
	public class MapBlockExpedition
	{
		public MapBlockExpedition() : base() {}

		public int Id { get; set; }
		public int EndExpeditionTime { get; set; }
		public MapBlockExpeditionReward Reward { get; set; }
	}
}
