/*
 * Fetches the game configuration and, on success, replaces ConfigModel.GameConfig with the whole
 * reply deserialized as a GameConfig.
 */
using DG.Commands.Base;
using DG.Commands.Processors;
using DG.Model;
using DG.Utils;
using Zenrorel.Commands;
using Zenrorel.Core;

using DG.VO;
using DG.DataStructures;
using Zenrorel.IO;
using DG.Core;


namespace DG.Commands.Net
{
	public class GetGameConfigCommand : GameSparksEventCommand
	{
		public GetGameConfigCommand() : base("GetGameConfigR")
		{	
		}
		
		protected override void OnSuccess(CommandResponse response) {
			
			DataManager.Instance.Get<ConfigModel>().GameConfig = StringSerializationAPI.Deserialize<GameConfig>(response.OriginalData);
		}
	}
}
