/*
 * Sends a GameSparks device authentication request. The Add methods pass the device id, device OS
 * and script data to the underlying request before it runs. Errors are logged and shown to the
 * player.
 */
using UnityEngine;
using Zenrorel.Net;
using DG;
using DG.Core;
using DG.Model;

namespace Zenrorel.Commands
{
	public class GameSparksDeviceAuthenticationCommand : ServerRequestCommand<GameSparksDeviceAuthenticationServerRequest, ServerDataJSONSerializer>
	{
		public GameSparksDeviceAuthenticationCommand(string serviceName) : base(serviceName)
		{
		}
		
		public GameSparksDeviceAuthenticationCommand(string serviceName, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base(serviceName, successHandler, errorHandler)
		{
		}

		public void AddDeviceId(string deviceId)
		{
			this.serverRequest.SetDeviceId(deviceId);
		}

		public void AddDeviceOS(string deviceOS)
		{
			this.serverRequest.SetDeviceOS(deviceOS);
		}

		public void AddScriptData(IServerRequestData value)
		{
			this.serverRequest.SetScriptData(value);
		}

        /// <summary>
        /// Does not call the base OnError, so only this logging and message apply.
        /// </summary>
        protected override void OnError(string error)
        {
            Debug.LogError(error);
            DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get(error), SystemMessageType.Negative);
        }
	}
}
