using DG.DataStructures;
using FullSerializer;
using DG.RandomSeedDS;

namespace DG.Commands.Net
{
	public class StartExpeditionResult : ResourceData
	{
		public StartExpeditionResult()
		{
		}
		
		public MapBlockExpedition Expedition { get; set; }
	}
}
