/*
 * Recruits a worker once the server accepts RecruitWorkerR. The first collector house on the map
 * spawns a worker unit for the current user, and its WorkerBehaviour is registered in UnitModel.
 * The returned resources then go to UserModel, and a positive message naming the worker is shown.
 */
using UnityEngine;
using Zenrorel.Commands;
using DG.Model;
using Zenrorel.Core;
using DG.Core;
using DG.Gameplay;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class RecruitWorkerCommand : GameSparksEventCommand
    {
        public RecruitWorkerCommand() : base("RecruitWorkerR")
        {
        }

		protected override void OnSuccess (CommandResponse response)
		{
			UserModel user = Singleton<DataManager>.Instance.Get<UserModel> ();
			MapModel mapModel = Singleton<DataManager>.Instance.Get<MapModel> ();
			UnitModel unitModel = Singleton<DataManager>.Instance.Get<UnitModel> ();

			// Index 0 is read from the CollectorHouse list, so the map must hold at least one
			// collector house.
			Block collectorHouse = mapModel.BuildingsByCategory [BuildingCategory.CollectorHouse] [0];
			
			GameObject worker = collectorHouse.AddUnit (200, user.UserId, true, false);
			unitModel.AddUnit (worker.GetComponent<DG.Gameplay.Items.Units.WorkerBehaviour> ());

			ResourceData resourceData = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			Singleton<DataManager>.Instance.Get<UserModel>().SetResources(resourceData.Resources);

			// The name key's suffix is the Workers count read after AddUnit; for example, a count
			// of 2 gives WF_WORKER_NAME_2.
			string message = string.Format (Language.Get ("WF_ALERT_POSITIVE_9"), Language.Get ("WF_WORKER_NAME_" + unitModel.Workers.Count));
			Singleton<DataManager>.Instance.Get<GameModel> ().DisplayMessage (message, SystemMessageType.Positive);
		}
    }
}
