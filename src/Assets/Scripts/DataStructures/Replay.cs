using System;
using System.Collections.Generic;
using Zenrorel.Net;

namespace DG.DataStructures
{
	/// <summary>
	/// The record of a battle, to be played back: the times (Time.timeSinceLevelLoad) of its start, units' init,
	/// retreat and end, its outcome (BattleModel.BattleActionResult) and the actions of every item that took part.
	/// </summary>
	[Serializable()]
	public class Replay
	{
		public Replay() : base()
		{
			DefenderBuildingActions = new ReplayItemActions[0];
			DefenderUnitActions = new ReplayItemActions[0];
			AttackerUnitActions = new ReplayItemActions[0];
		}

		public float StartTime { get; set; }
		public float InitTime { get; set; }
		public float RetreatTime { get; set; }
		public float EndTime { get; set; }
		public int BattleResult { get; set; }
		public ReplayItemActions[] DefenderBuildingActions { get; set; }
		public ReplayItemActions[] DefenderUnitActions { get; set; }
		public ReplayItemActions[] AttackerUnitActions { get; set; }

		IList<IServerRequestData> ComputeServerDataList(ReplayItemActions[] array)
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
			rValue.AddNumber("StartTime", StartTime);
			rValue.AddNumber("InitTime", InitTime);
			rValue.AddNumber("RetreatTime", RetreatTime);
			rValue.AddNumber("EndTime", EndTime);
			rValue.AddNumber("BattleResult", BattleResult);
			rValue.AddObjectList("DefenderBuildingActions", ComputeServerDataList(DefenderBuildingActions));
			rValue.AddObjectList("DefenderUnitActions", ComputeServerDataList(DefenderUnitActions));
			rValue.AddObjectList("AttackerUnitActions", ComputeServerDataList(AttackerUnitActions));
			return rValue;
		}
	}
}
