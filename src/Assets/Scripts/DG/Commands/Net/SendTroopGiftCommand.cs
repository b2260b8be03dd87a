/*
 * Sends a troop gift to the player whose id is given as toPlayerId.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class SendTroopGiftCommand : GameSparksEventCommand
    {
        public SendTroopGiftCommand(string toPlayerId):base("SendTroopGiftR")
        {
            AddStringData("toPlayerId", toPlayerId);
        }
    }
}
