/*
 * Requests removal of rubble by id at a building position; convertMissingResources goes out as 1
 * or 0 through Convert.ToInt32, and no response handling is added.
 */
using System;

using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class DestroyRubbleCommand : GameSparksEventCommand
	{
		public DestroyRubbleCommand(int buildingX, int buildingY, int rubbleId, bool convertMissingResources) : base("DestroyRubbleR")
		{
			AddNumberData("buildingX", buildingX);
			AddNumberData("buildingY", buildingY);
			AddNumberData("rubbleId", rubbleId);
			AddNumberData("convertMissingResources", Convert.ToInt32(convertMissingResources));
		}
	}
}
