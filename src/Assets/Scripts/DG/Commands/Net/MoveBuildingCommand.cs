/*
 * Asks the server to move a building from one grid position to another, sending both coordinate
 * pairs and the building id. On success it calls OnResumeCollect on the shared GameModel.
 */
using UnityEngine;
using Zenrorel.Core;
using Zenrorel.Commands;
using DG.Core;
using DG.Model;

namespace DG.Commands.Net
{
    public class MoveBuildingCommand : GameSparksEventCommand
    {
        public MoveBuildingCommand(int fromX, int fromY, int toX, int toY, int buildingId) : base("MoveBuildingR")
        {
            AddNumberData("fromBuildingX", fromX);
            AddNumberData("fromBuildingY", fromY);
            AddNumberData("toBuildingX", toX);
            AddNumberData("toBuildingY", toY);
            AddNumberData("buildingId", buildingId);
        }

        protected override void OnSuccess(CommandResponse result)
        {
            Singleton<DataManager>.Instance.Get<GameModel>().OnResumeCollect();
        }
    }
}
