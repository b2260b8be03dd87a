/*
 * Speeds up a troop upgrade for the given unit id. On success the ResourceData parsed from the
 * response text supplies the resources passed to UserModel.SetResources.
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
    public class SpeedUpTroopUpgradeCommand : GameSparksEventCommand
    {
        public SpeedUpTroopUpgradeCommand(int unitId) : base("SpeedUpTroopUpgradeR")
        {
            AddNumberData("unitId", unitId);
        }

        protected override void OnSuccess(CommandResponse response)
        {
            ResourceData resourceData = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
            Singleton<DataManager>.Instance.Get<UserModel>().SetResources(resourceData.Resources);
        }
    }
}
