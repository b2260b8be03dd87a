/*
 * Base for commands sent as GameSparks events through a stream request with JSON data, with error
 * handling that depends on the configured server.
 */
using Zenrorel.Net;
using DG;
using DG.Core;
using DG.Model;

namespace Zenrorel.Commands
{
	public class GameSparksEventCommand : ServerRequestStreamCommand<GameSparksServerRequest, ServerDataJSONSerializer>
	{
		public GameSparksEventCommand(string serviceName) : base(serviceName)
		{
		}
		
		public GameSparksEventCommand(string serviceName, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base(serviceName, successHandler, errorHandler)
		{
		}

        protected override void OnError(string error)
        {
            UnityEngine.Debug.LogError(error);

            // DEV and QA show every error, while STAGING and PROD show all but the plain timeout
            // error. Any other server value is only logged, since the switch has no default.
            switch (PlayerConfig.Instance.Server)
            {
                case PlayerConfig.ServerList.DEV:
                case PlayerConfig.ServerList.QA:
                    DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get(error), SystemMessageType.Negative);
                    break;
                case PlayerConfig.ServerList.STAGING:
                case PlayerConfig.ServerList.PROD:
                    if (error != "timeout")
                        DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get(error), SystemMessageType.Negative);
                    break;
            }
        }
	}
}
