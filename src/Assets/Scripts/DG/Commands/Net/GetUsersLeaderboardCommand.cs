/*
 * Sends the GetUsersLeaderboardR event with no payload; the second constructor forwards caller
 * success and error handlers to the base.
 */
using UnityEngine;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class GetUsersLeaderboardCommand : GameSparksEventCommand
    {
        public GetUsersLeaderboardCommand() : base("GetUsersLeaderboardR")
        {
        }


        public GetUsersLeaderboardCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetUsersLeaderboardR", successHandler, errorHandler)
        {
        }
    }
}
