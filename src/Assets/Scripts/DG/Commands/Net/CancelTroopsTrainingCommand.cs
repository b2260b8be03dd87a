/*
 * Sends a request to cancel training of a number of units of one type in the building at a map
 * position; no response handling is added here.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class CancelTroopsTrainingCommand : GameSparksEventCommand
	{
		public CancelTroopsTrainingCommand(int x, int y, int unitId, int count) : base("CancelTroopsTrainingR")
		{
			AddNumberData("buildingX", x);
			AddNumberData("buildingY", y);
			AddNumberData("unitId", unitId);
			AddNumberData("count", count);
		}
	}
}
