/*
 * Redeems a reward token with the server; on success the reply is parsed as ResourceData and its
 * resource array is written into the user model. Subclasses can supply the token through this
 * constructor.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.IO;
using DG.Core;


namespace DG.Commands.Net
{
	public class ClaimRewardCommand : GameSparksEventCommand
	{
		public ClaimRewardCommand(string token) : base("ClaimRewardR")
		{ 
			AddStringData("token", token);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			ResourceData result = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}
	}
}
