/*
 * Sends the grid position of the building whose upgrade is to be sped up.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class SpeedUpBuildingUpgradeCommand : GameSparksEventCommand
	{
		public SpeedUpBuildingUpgradeCommand(int x, int y) : base("SpeedUpBuildingUpgradeR")
		{
			AddNumberData("buildingX", x);
			AddNumberData("buildingY", y);
		}
	}
}
