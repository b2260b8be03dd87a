/*
 * Sends friend invitations for a user on an external platform. The payload holds the platform as
 * its enum number, the user's external id, the external data wrapped in a ServerRequestData
 * object, and the friend ids as a string list; friendsIds must be non-null for the List
 * constructor.
 */
using System.Collections;
using System.Collections.Generic;
using Zenrorel.Commands;
using Zenrorel.Net;

namespace DG.Commands.Net
{
	public class InviteFriendsCommand: GameSparksEventCommand
	{	
		public InviteFriendsCommand(ExternalPlatform externalPlatform, string externalId, IDictionary<string, object> externalData, string[] friendsIds):base("InviteFriendsR")
		{
			SetData(externalPlatform,  externalId,  externalData,  friendsIds);
		}
		
		private void SetData(ExternalPlatform externalPlatform, string externalId, IDictionary<string, object> externalData, string[] friendsIds)
		{
			AddNumberData("externalPlatform", (int)externalPlatform);
			AddStringData("externalId", externalId);
			AddObjectData("externalData", new ServerRequestData(externalData));
			AddStringListData("friendsIds", new List<string>(friendsIds));
		}
	} 
}
