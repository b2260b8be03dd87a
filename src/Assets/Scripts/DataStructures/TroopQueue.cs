using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A troop in a training queue: when its training started (UTC seconds), its housing space and training time.
	/// </summary>
	[Serializable()]
	public class TroopQueue
	{
		public TroopQueue() : base() {}

		public int StartTrainingTime { get; set; }
		public int HousingSpace { get; set; }
		public int TrainingTime { get; set; }
	}
}
