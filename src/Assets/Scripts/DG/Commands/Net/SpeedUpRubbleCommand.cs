/*
 * Sends SpeedUpRubbleR with the building position and the rubble id; the command has no OnSuccess
 * of its own.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class SpeedUpRubbleCommand : GameSparksEventCommand
    {
        public SpeedUpRubbleCommand(int buildingX, int buildingY, int rubbleId):base("SpeedUpRubbleR")
        {
            AddNumberData("buildingX", buildingX);
            AddNumberData("buildingY", buildingY);
            AddNumberData("rubbleId", rubbleId);
        }
    }
}
