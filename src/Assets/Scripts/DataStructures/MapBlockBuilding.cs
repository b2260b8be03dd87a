using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A building on a map block: level, construction end time (UTC seconds), resources waiting to be collected, troops, training queues and expedition.
	/// </summary>
	[Serializable()]
	public class MapBlockBuilding
	{
		public MapBlockBuilding() : base() {}

		public int Id { get; set; }
		public int Level { get; set; }
		public int EndConstructionTime { get; set; }
		public int PendingResources { get; set; }
		public UnitData[] Units { get; set; }
		public TroopTraining[] TroopTraining { get; set; }
		public MapBlockExpedition Expedition { get; set; }
	}
}
