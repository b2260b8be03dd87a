/*
 * Places a building by sending its id, grid position and the convertMissingResources flag. On
 * success GameModel.OnResumeCollect runs first, and then the ResourceData parsed from the response
 * is passed to UserModel.SetResources.
 */
using UnityEngine;
using Zenrorel.Commands;
using DG.Core;
using Zenrorel.Core;
using DG.Model;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class SetBuildingCommand : GameSparksEventCommand
    {
        public SetBuildingCommand(int buildingId, int x, int y, bool convertMissingResources) : base("SetBuildingR")
        {
            SetData(buildingId, x, y, convertMissingResources);
        }

        private void SetData(int buildingId, int x, int y, bool convertMissingResources)
        {
            AddNumberData("buildingId", buildingId);
            AddNumberData("buildingX", x);
            AddNumberData("buildingY", y);
            // Convert.ToInt32 turns the flag into 1 for true and 0 for false, because it is sent
            // as a number.
            AddNumberData("convertMissingResources", System.Convert.ToInt32(convertMissingResources));
        }


        protected override void OnSuccess (CommandResponse response)
		{
			Singleton<DataManager> .Instance.Get<GameModel> ().OnResumeCollect ();
			
			ResourceData resourceData = StringSerializationAPI.Deserialize<ResourceData> (response.OriginalData);
			Singleton<DataManager> .Instance.Get<UserModel> ().SetResources (resourceData.Resources);
        }

     
    }
}
