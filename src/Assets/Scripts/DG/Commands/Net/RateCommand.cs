/*
 * Sends the RateGameR event. On success it parses the response text as ResourceData and passes the
 * returned resources to UserModel.SetResources on the shared model.
 */
using UnityEngine;
using Zenrorel.Commands;

using DG.Model;
using Zenrorel.Core;
using DG.Core;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class RateCommand : GameSparksEventCommand
    {
        public RateCommand() : base("RateGameR")
        {
        }

        protected override void OnSuccess(CommandResponse response)
        {
            ResourceData resourceData = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
            Singleton<DataManager>.Instance.Get<UserModel>().SetResources(resourceData.Resources);
        }
    }



}
