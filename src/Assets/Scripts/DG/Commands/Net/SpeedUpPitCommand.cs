/*
 * Speeds up a pit at a building position and also sends a block count. On success the response is
 * parsed as ResourceData, and the returned resources are passed to UserModel.SetResources.
 */
using UnityEngine;
using Zenrorel.Commands;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class SpeedUpPitCommand : GameSparksEventCommand
    {
		public SpeedUpPitCommand(int buildingX, int buildingY, int blockCount):base("SpeedUpPitR")
		{
			AddNumberData("buildingX", buildingX);
			AddNumberData("buildingY", buildingY);
			AddNumberData("blockCount", blockCount);
		}
		
		protected override void OnSuccess(CommandResponse response)
        {            
			ResourceData resourceData = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);           
            Singleton<DataManager>.Instance.Get<UserModel>().SetResources(resourceData.Resources);
        }      
    }
}
