/*
 * Sends the SpeedUpTroopsR event with a building's grid position as buildingX and buildingY.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class SpeedUpTroopsCommand : GameSparksEventCommand
    {
        public SpeedUpTroopsCommand(int x, int y) : base("SpeedUpTroopsR")
        {
            AddNumberData("buildingX", x);
            AddNumberData("buildingY", y);
        }
    }
}
