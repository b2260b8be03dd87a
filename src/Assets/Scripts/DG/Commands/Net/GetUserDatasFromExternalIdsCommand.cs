/*
 * Asks the server for user data that matches a set of ids on an external platform. Both
 * constructors build the same payload: the platform as its enum number and the ids as a string
 * list. externalIds must be non-null, because the List constructor throws on null.
 */
using System.Collections.Generic;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class GetUserDatasFromExternalIdsCommand : GameSparksEventCommand
	{
		public GetUserDatasFromExternalIdsCommand(ExternalPlatform externalPlatform, string[] externalIds):base("GetUserDatasFromExternalIdsR")
		{
			SetData(externalPlatform, externalIds);
		}
		
		public GetUserDatasFromExternalIdsCommand(ExternalPlatform externalPlatform, string[] externalIds ,CommandSuccessHandler successHandler, CommandErrorHandler errorHandler):base("GetUserDatasFromExternalIdsR",successHandler,errorHandler)
		{
			SetData(externalPlatform, externalIds);
		}
		
		private void SetData(ExternalPlatform externalPlatform, string[] externalIds)
		{
			AddNumberData("externalPlatform", (int)externalPlatform);
			AddStringListData("externalIds", new List<string>(externalIds));
		}
	} 
}
