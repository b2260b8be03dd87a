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
	public class StopCollectPitCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StopCollectPitCommand"/> class.
		/// </summary>
		public StopCollectPitCommand(int buildingX, int buildingY) : base("StopCollectPitR")
		{
			// No OnSuccess override, so the reply goes only through the base command handling.
			this.AddNumberData("buildingX", buildingX);
			this.AddNumberData("buildingY", buildingY);
		}
	}
}
