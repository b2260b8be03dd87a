/*
 * Sends the AddUserTagR event carrying a key string and a value string, and ignores the reply.
 */
using Zenrorel.Commands;
using Zenrorel.Net;

namespace DG.Commands.Net
{
	public class AddUserTagCommand : GameSparksEventCommand
	{
		public AddUserTagCommand(string key, string value) : base("AddUserTagR")
		{
			this.AddStringData("key", key);
			this.AddStringData("value", value);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{

		}
	}
}
