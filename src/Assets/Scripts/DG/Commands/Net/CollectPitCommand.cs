/*
 * Sends a collect request for a pit building with its map position and a block count; no success
 * override is added here.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class CollectPitCommand : GameSparksEventCommand
	{
		public CollectPitCommand(int buildingX, int buildingY, int blockCount) : base("CollectPitR")
		{
			SetData(buildingX, buildingY, blockCount);
		}
		
		/// <summary>
		/// Forwards success and error handlers to the base; SetData keeps the payload the same as
		/// in the other constructor.
		/// </summary>
		public CollectPitCommand(int buildingX, int buildingY, int blockCount, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("CollectPitR", successHandler, errorHandler)
		{
			SetData(buildingX, buildingY, blockCount);
		}
		
		private void SetData(int buildingX, int buildingY, int blockCount)
		{
			AddNumberData("buildingX", buildingX);
			AddNumberData("buildingY", buildingY);
			AddNumberData("blockCount", blockCount);
		}
	}


	/// <summary>
	/// Reply shape carrying a single MapBlockPit.
	/// </summary>
	public class CollectPitResponse
	{
		public CollectPitResponse()
		{ 
		}

		public MapBlockPit Pit {get;set;}
	}
}
