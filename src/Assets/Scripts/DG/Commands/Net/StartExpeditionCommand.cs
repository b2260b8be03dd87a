/*
 * Sends the StartExpeditionR event with the building position, the expedition id and a
 * resource-conversion flag. On success it copies the resources in the reply into the UserModel.
 */
using DG.Model;
using DG.VO;
using DG.Core;
using Zenrorel.Core;
using Zenrorel.Commands;
using FullSerializer;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class StartExpeditionCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StartExpeditionCommand"/> class.
		/// </summary>
		public StartExpeditionCommand(int buildingX, int buildingY, int expeditionId, bool convertMissingResources, CommandSuccessHandler successHandler) : base("StartExpeditionR", successHandler, null)
		{
			this.AddNumberData("buildingX", buildingX);
			this.AddNumberData("buildingY", buildingY);
			this.AddNumberData("expeditionId", expeditionId);
			// The flag is sent as a number: true becomes 1 and false becomes 0.
			this.AddNumberData("convertMissingResources", convertMissingResources ? 1 : 0);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			StartExpeditionResult result = StringSerializationAPI.Deserialize<StartExpeditionResult>(response.OriginalData);
			// Only the resource totals are applied; the Expedition part of the reply is not read
			// here.
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}
	}
}
