using System;
using System.Collections.Generic;
using DG.Gameplay;
using Zenrorel.Net;

namespace DG.DataStructures
{
	/// <summary>
	/// The recorded actions of one item of a battle: which item (its unique id in the battle and its data id),
	/// when it came in (seconds after the battle's start) and, for a unit, the block where it was spawned.
	/// </summary>
	[Serializable()]
	public class ReplayItemActions
	{
		public ReplayItemActions() : base()
		{
			Actions = new RecordableAction[0];
		}

		public int ItemUniqId { get; set; }
		public int ItemId { get; set; }
		public float SpawnTime { get; set; }
		public ReplayUnitActionSpawnCoord ItemSpawnBlock { get; set; }
		public RecordableAction[] Actions { get; set; }

		IList<IServerRequestData> ComputeServerDataList(RecordableAction[] array)
		{
			IList<IServerRequestData> list = new List<IServerRequestData>();
			for (int i = 0, l = array.Length; i < l; i++)
			{
				list.Add(array[i].ToServerData());
			}
			return list;
		}

		public IServerRequestData ToServerData()
		{
			ServerRequestData rValue = new ServerRequestData();
			rValue.AddNumber("ItemUniqId", ItemUniqId);
			rValue.AddNumber("ItemId", ItemId);
			rValue.AddNumber("SpawnTime", SpawnTime);
			if (ItemSpawnBlock != null)
			{
				rValue.AddObject("ItemSpawnBlock", ItemSpawnBlock.ToServerData());
			}
			rValue.AddObjectList("Actions", ComputeServerDataList(Actions));
			return rValue;
		}
	}
}
