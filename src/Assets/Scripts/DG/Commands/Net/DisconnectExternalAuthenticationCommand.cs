/*
 * Asks the server to unlink an external platform account; the enum is cast to int, so the server
 * receives its numeric value and reordering the enum changes what is sent.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class DisconnectExternalAuthenticationCommand : GameSparksEventCommand
	{
		public DisconnectExternalAuthenticationCommand(ExternalPlatform externalPlatform) : base("DisconnectExternalAuthenticationR")
		{
			SetData((int)externalPlatform);
		}
		
		/// <summary>
		/// Forwards success and error handlers to the base; the payload is the same as in the other
		/// constructor.
		/// </summary>
		public DisconnectExternalAuthenticationCommand(ExternalPlatform externalPlatform, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("DisconnectExternalAuthenticationR", successHandler, errorHandler)
		{
			SetData((int)externalPlatform);
		}
		
		private void SetData(int externalPlatform)
		{
			AddNumberData("externalPlatform", externalPlatform);
		}
	}
}
