/*
 * Speeds up an expedition at the given building position. On success the response text is parsed
 * as ResourceData, and its resources are passed to UserModel.SetResources on the shared model.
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
    public class SpeedUpExpeditionCommand : GameSparksEventCommand
    {
        public SpeedUpExpeditionCommand(int buildingX, int buildingY) : base("SpeedUpExpeditionR")
        {
            AddNumberData("buildingX", buildingX);
            AddNumberData("buildingY", buildingY);
        }

        protected override void OnSuccess(CommandResponse response)
        {
            ResourceData resourceData = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
            Singleton<DataManager>.Instance.Get<UserModel>().SetResources(resourceData.Resources);
        }
    }
}
