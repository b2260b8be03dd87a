/*
 * Sends a building upgrade request for a map position and, once the server answers, writes the
 * resource array from the reply into the user model.
 */
using System;

using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.IO;


namespace DG.Commands.Net
{
	public class BuildingUpgradeCommand : GameSparksEventCommand
	{
		public BuildingUpgradeCommand(int x, int y, bool instant, bool convertMissingResources) : base("BuildingUpgradeR")
		{
			AddNumberData("buildingX", x);
			AddNumberData("buildingY", y);
			// Booleans are sent as numbers: Convert.ToInt32 turns true into 1 and false into 0, so
			// instant=true sends 1.
			AddNumberData("instant", Convert.ToInt32(instant));
			AddNumberData("convertMissingResources", Convert.ToInt32(convertMissingResources));
		}

		protected override void OnSuccess(CommandResponse response)
		{
			ResourceData result = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}		
	}
}
