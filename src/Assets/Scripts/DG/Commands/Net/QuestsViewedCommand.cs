/*
 * Sends the QuestsViewedR event with no payload or callbacks.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class QuestsViewedCommand : GameSparksEventCommand
    {
        public QuestsViewedCommand() : base("QuestsViewedR")
        {
        }
    }
}
