using Zenrorel.Commands;
using DG.DataStructures;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class UpdateReplayCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.UpdateReplayCommand"/> class.
		/// </summary>
		public UpdateReplayCommand(string battleId, Replay replay) : base("UpdateReplayR")
		{
			this.AddStringData("battleId", battleId);
			// replay must not be null, because ToServerData is called on it before it is added
			// under "replay".
			this.AddObjectData("replay", replay.ToServerData());
		}
	}
}
