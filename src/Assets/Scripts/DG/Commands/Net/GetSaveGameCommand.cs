/*
 * Loads the player's save from the server. On success the response text becomes a SaveGame, the
 * shared UserModel is reset and then initialised from it, and the user id is registered with
 * analytics if an AnalyticsManager instance exists.
 */
using Zenrorel.Commands;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.DataStructures;
using DG.Stats;
using UnityEngine;
using Zenrorel.IO;

namespace DG.Commands.Net
{    
    public class GetSaveGameCommand:GameSparksEventCommand
    {
        public GetSaveGameCommand():base("GetSaveGameR")
        {
        }

        public GetSaveGameCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetSaveGameR", successHandler, errorHandler)
        {
        }

        protected override void OnSuccess (CommandResponse response)
        {
            UserModel userModel = Singleton<DataManager>.Instance.Get<UserModel>();
            SaveGame sg = StringSerializationAPI.Deserialize<SaveGame>(response.OriginalData);
            // Reset runs before InitUser so that the loaded save is applied to a freshly reset
            // model.
            userModel.ResetModel();
            userModel.InitUser(sg);
            if (AnalyticsManager.i != null)
			    AnalyticsManager.i.RegisterUser(sg.UserId);

        }
    }
}
