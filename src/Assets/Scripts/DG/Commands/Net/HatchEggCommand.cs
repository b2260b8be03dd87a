/*
 * Sends the HatchEggR event for the building at the given grid coordinates; only a success handler
 * is passed, and the error handler is null.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class HatchEggCommand : GameSparksEventCommand
    {
        public HatchEggCommand(int buildingX, int buildingY, CommandSuccessHandler successHandler) : base("HatchEggR", successHandler, null)
        {
            AddNumberData("buildingX", buildingX);
            AddNumberData("buildingY", buildingY);
        }
    }    
}
