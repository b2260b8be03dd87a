/*
 * Sends the GetHousesLeaderboardR event with no payload; the second constructor passes success and
 * error callbacks to the base.
 */
using Zenrorel.Commands;
using Zenrorel.Net;
using UnityEngine;

namespace DG.Commands.Net
{
	public class GetHousesLeaderboardCommand : GameSparksEventCommand {
		public GetHousesLeaderboardCommand():base("GetHousesLeaderboardR")
		{
		}

        public GetHousesLeaderboardCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler)
            : base("GetHousesLeaderboardR",successHandler, errorHandler)
		{
		}
	}
}
