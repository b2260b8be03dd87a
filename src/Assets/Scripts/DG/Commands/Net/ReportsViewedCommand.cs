/*
 * Sends the ReportsViewedR event with no payload or callbacks.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class ReportsViewedCommand : GameSparksEventCommand
    {
        public ReportsViewedCommand() : base("ReportsViewedR")
        {
        }
    }
}
