/*
 * Sends a set of map blocks, each with a boolean. On success it rebuilds the map's path-finding
 * graph and then calls GameModel.OnResumeCollect.
 */
using System.Collections;
using System.Collections.Generic;
using Zenrorel.Commands;
using Zenrorel.Net;
using DG.DataStructures;
using DG.Core;
using Zenrorel.Core;
using DG.Model;

namespace DG.Commands.Net
{
	public class SetBlocksCommand : GameSparksEventCommand
	{
		public SetBlocksCommand(IDictionary<MapBlock, bool> blocks) : base("SetBlocksR")
		{
			SetData(blocks);
		}
		
		public SetBlocksCommand(IDictionary<MapBlock, bool> blocks, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler):base("SetBlocksR",successHandler,errorHandler)
		{
			SetData(blocks);
		}

		private void SetData(IDictionary<MapBlock, bool> blocks)
		{
			IList<IServerRequestData> blocksData = new List<IServerRequestData>();
			foreach (KeyValuePair<MapBlock, bool> blockData in blocks)
            {
                // Each pair becomes an object with a Key object that holds X and Y, plus a boolean
                // Value. For example, block (3, 4) mapped to true becomes Key {X 3, Y 4} with
                // Value true, and all entries are sent together as the blocks list.
                blocksData.Add(new ServerRequestData().AddObject("Key", new ServerRequestData().AddNumber("X", blockData.Key.X).AddNumber("Y", blockData.Key.Y)).AddBoolean("Value", blockData.Value));
			}
			
			AddObjectListData("blocks", blocksData);
		}

		protected override void OnSuccess (CommandResponse result)
		{
			Singleton<DataManager>.Instance.Get<MapModel>().UpdatePathFindingGraph();
			Singleton<DataManager>.Instance.Get<GameModel>().OnResumeCollect();
		}
	}
}
