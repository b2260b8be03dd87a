/*
 * Cancels a building's upgrade at a map position and, on success, writes the resource array from
 * the reply into the user model.
 */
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
	public class CancelBuildingUpgradeCommand : GameSparksEventCommand
	{
		public CancelBuildingUpgradeCommand(int x, int y) : base("CancelBuildingUpgradeR")
		{
			SetData(x, y);
		}
			
		/// <summary>
		/// Same request as the other constructor, with success and error handlers passed to the
		/// base; both constructors build the payload through SetData, so the sent fields stay
		/// identical.
		/// </summary>
		public CancelBuildingUpgradeCommand(int x, int y, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("CancelBuildingUpgradeR", successHandler, errorHandler)
		{
			SetData(x, y);
		}
		
		private void SetData(int x, int y)
		{
			AddNumberData("buildingX", x);
			AddNumberData("buildingY", y);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			ResourceData result = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}		
	}
}
