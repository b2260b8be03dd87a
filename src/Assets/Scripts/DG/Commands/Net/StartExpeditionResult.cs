/*
 * Reply shape for starting an expedition: inherited resource data plus the expedition.
 */
using DG.DataStructures;
using FullSerializer;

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
