/*
 * Requests chat history with no payload; ChatHistory describes a reply split into global and house
 * messages, and the command adds no response handling of its own.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.UI;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;


namespace DG.Commands.Net
{
	public class ChatHistory
	{
		public ChatMessageVO[] GlobalMessages;

		public ChatMessageVO[] HouseMessages;
	}

	public class GetChatHistoryCommand : GameSparksEventCommand
	{
		public GetChatHistoryCommand() : base("GetChatHistoryR")
		{
		}
		
		public GetChatHistoryCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetChatHistoryR", successHandler, errorHandler)
		{
		}
	}
}
