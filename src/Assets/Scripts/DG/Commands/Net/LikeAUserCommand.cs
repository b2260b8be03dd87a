/*
 * Sends a like for another player, passing the given user id under the toPlayerId key.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
    public class LikeAUserCommand : GameSparksEventCommand
    {
        public LikeAUserCommand(string userId) : base("LikeAUserR")
        {
            SetData(userId);
        }

        private void SetData(string userId)
        {
            AddStringData("toPlayerId", userId);
        }
    }
}
