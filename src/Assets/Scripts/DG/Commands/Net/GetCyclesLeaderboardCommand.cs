/*
 * Requests the cycles leaderboard with no payload; the second constructor forwards success and
 * error handlers to the base.
 */
using DG.Commands.Base;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	public class GetCyclesLeaderboardCommand : GameSparksEventCommand
	{
		public GetCyclesLeaderboardCommand() : base("GetCyclesLeaderboardR")
		{
		}
		
		public GetCyclesLeaderboardCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetCyclesLeaderboardR", successHandler, errorHandler)
		{
		}
		/// <summary>
		/// Parses the reply into a CyclesLeaderboard.
		/// </summary>
		protected override void OnSuccess (CommandResponse response)
		{
			CyclesLeaderboard result = StringSerializationAPI.Deserialize<CyclesLeaderboard>(response.OriginalData);
		}
	}
}
