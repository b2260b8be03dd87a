/*
 * Claims a house by id; the reply is parsed as ResourceData and its resource array is written into
 * the user model.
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
	public class ClaimHouseCommand : GameSparksEventCommand
	{
		public ClaimHouseCommand(int houseId) : base("ClaimHouseR")
		{
			AddNumberData("houseId", houseId);
		}

		protected override void OnSuccess(CommandResponse response)
		{
			ResourceData result = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}	
	}
}
