using DG.Model;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class UpdateTutorialStepCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.UpdateTutorialStepCommand"/> class.
		/// </summary>
		public UpdateTutorialStepCommand(int step) : base("UpdateTutorialStepR")
		{
			// The step is sent as a number under the "step" key of the UpdateTutorialStepR event.
			this.AddNumberData("step", step);
		}
	}
}
