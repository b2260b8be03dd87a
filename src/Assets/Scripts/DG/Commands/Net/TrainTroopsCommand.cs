using DG.Core;
using DG.Model;
using DG.VO;
using Zenrorel.Core;
using Zenrorel.Commands;
using FullSerializer;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class TrainTroopsCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.TrainTroopsCommand"/> class.
		/// </summary>
		public TrainTroopsCommand(int buildingX, int buildingY, int unitId, int count, bool convertMissingResources) : base("TrainTroopsR")
		{
			// Trains count units of unitId in the building at (buildingX, buildingY); the bool is
			// sent as 1 or 0.
			this.AddNumberData("buildingX", buildingX);
			this.AddNumberData("buildingY", buildingY);
			this.AddNumberData("unitId", unitId);
			this.AddNumberData("count", count);
			this.AddNumberData("convertMissingResources", convertMissingResources ? 1 : 0);
		}
	}
}
