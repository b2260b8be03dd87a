/*
 * Links or authenticates an account on an external platform: the platform and action enums are
 * sent as ints, the external id as a string, and the free-form external data dictionary as a
 * nested object. No response handling is added here.
 */
using System.Collections.Generic;

using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;


namespace DG.Commands.Net
{
	public class ExternalAuthenticationCommand : GameSparksEventCommand
	{
		public ExternalAuthenticationCommand(ExternalPlatform externalPlatform, string externalId, IDictionary<string, object> externalData, ExternalPlatformAction action) : base("ExternalAuthenticationR")
		{
			SetData(externalPlatform, externalId, externalData, action);
		}
		
		/// <summary>
		/// Variant that hands success and error callbacks to the base; SetData keeps the payloads
		/// of both constructors identical.
		/// </summary>
		public ExternalAuthenticationCommand(ExternalPlatform externalPlatform, string externalId, IDictionary<string, object> externalData, ExternalPlatformAction action, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("ExternalAuthenticationR", successHandler, errorHandler)
		{
			SetData(externalPlatform, externalId, externalData, action);
		}
		
		private void SetData(ExternalPlatform externalPlatform, string externalId, IDictionary<string, object> externalData, ExternalPlatformAction action)
		{
			AddNumberData("externalPlatform", (int)externalPlatform);
			AddStringData("externalId", externalId);
			// Wrapping the dictionary in ServerRequestData sends all of its entries as one nested
			// object under externalData.
			AddObjectData("externalData", new ServerRequestData(externalData));
			AddNumberData("action", (int)action);
		}
	}
}
