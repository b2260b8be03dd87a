using DG.Model;
using DG.VO;
using DG.Core;
using Zenrorel.Core;
using Zenrorel.Commands;
using FullSerializer;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class StopDestroyRubbleCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StopDestroyRubbleCommand"/> class.
		/// </summary>
		public StopDestroyRubbleCommand(int buildingX, int buildingY, int rubbleId) : base("StopDestroyRubbleR")
		{
			// Rubble is addressed by block coordinates plus rubbleId; the reply is left to the
			// base handling.
			this.AddNumberData("buildingX", buildingX);
			this.AddNumberData("buildingY", buildingY);
			this.AddNumberData("rubbleId", rubbleId);
		}
	}
}
