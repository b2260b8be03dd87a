/*
 * Holds a single integer UnitId, the result shape for hatching.
 */
namespace DG.Commands.Net
{
	public class HatchResult
	{
		public HatchResult()
		{
		}
		
		public int UnitId{get;set;}
	}
}
