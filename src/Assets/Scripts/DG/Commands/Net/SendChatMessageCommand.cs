/*
 * Sends a chat message with the sender's name and house number. The isHouse flag is sent as a
 * number: 1 for true, 0 for false.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class SendChatMessageCommand : GameSparksEventCommand
    {
        public SendChatMessageCommand(string playerName, int playerHouse, string message, bool isHouse) : base("SendChatMessageR")
		{
			SetData(playerName, playerHouse, message, isHouse);
		}
		
		private void SetData(string playerName, int playerHouse, string message, bool isHouse)
		{
			AddStringData("playerName", playerName);
			AddNumberData("playerHouse", playerHouse);
			AddStringData("message", message);
            AddNumberData("isHouse", isHouse?1:0);
        }
    }
}
