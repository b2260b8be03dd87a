/*
 * Sends the GetLikesLeaderboardR event with no payload, optionally routing the result to
 * caller-supplied success and error handlers.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class GetLikesLeaderboardCommand : GameSparksEventCommand {
		public GetLikesLeaderboardCommand():base("GetLikesLeaderboardR")
		{
		}

        public GetLikesLeaderboardCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler)
            : base("GetLikesLeaderboardR", successHandler, errorHandler)
        {
        }
	}
}
