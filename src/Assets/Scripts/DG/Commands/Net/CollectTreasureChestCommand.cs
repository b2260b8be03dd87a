/*
 * Collects the treasure chest on a map block and, once the server answers, writes the resource
 * array from the reply into the user model.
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
	public class CollectTreasureChestCommand : GameSparksEventCommand
	{
		public CollectTreasureChestCommand(int blockX, int blockY) : base("CollectTreasureChestR")
		{
			SetData(blockX, blockY);
		}
			
		/// <summary>
		/// Chests are addressed by block coordinates, sent as blockX and blockY rather than the
		/// buildingX and buildingY keys used elsewhere.
		/// </summary>
		private void SetData(int blockX, int blockY)
		{
			AddNumberData("blockX", blockX);
			AddNumberData("blockY", blockY);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			ResourceData result = StringSerializationAPI.Deserialize<ResourceData>(response.OriginalData);
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}		
	}
}
