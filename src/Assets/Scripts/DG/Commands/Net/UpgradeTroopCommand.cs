using DG.Core;
using DG.Model;
using Zenrorel.Core;
using Zenrorel.Commands;
using FullSerializer;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class UpgradeTroopCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.UpgradeTroopCommand"/> class.
		/// </summary>
		public UpgradeTroopCommand(int unitId, bool convertMissingResources) : base("UpgradeTroopR")
		{
			// The bool is sent as 1 or 0; unitId picks the troop type to upgrade.
			this.AddNumberData("unitId", unitId);
			this.AddNumberData("convertMissingResources", convertMissingResources ? 1 : 0);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			// Only the resources are read from the reply.
			ResourceData result = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}
	}
}
