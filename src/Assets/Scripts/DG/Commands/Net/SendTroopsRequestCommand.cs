/*
 * Sends the SendTroopsRequestR event with no payload or callbacks.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class SendTroopsRequestCommand : GameSparksEventCommand
    {
        public SendTroopsRequestCommand() : base("SendTroopsRequestR")
        {
        }
    }
}
