using Zenrorel.Commands;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class StartBattleCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StartBattleCommand"/> class.
		/// </summary>
		public StartBattleCommand() : base("StartBattleR")
		{
		}
	}
}
