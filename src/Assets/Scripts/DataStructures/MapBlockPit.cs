using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A resource pit on a map block and its collect times (UTC seconds).
	/// </summary>
	[Serializable()]
	public class MapBlockPit
	{
		public MapBlockPit() : base() {}

		public int Id { get; set; }
		public int Time { get; set; }
		public int StartCollectingTime { get; set; }
		public int EndCollectingTime { get; set; }
		public int RemainingTime { get; set; }
	}
}
