/*
 * Sends a log entry to the server as message, stack trace and type strings.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class LogCommand : GameSparksEventCommand
	{
		public LogCommand(string message, string stackTrace, string type):base("LogR")
		{
			AddStringData("message", message);
			AddStringData("stackTrace", stackTrace);
			AddStringData("type", type);
		}
	} 
}
