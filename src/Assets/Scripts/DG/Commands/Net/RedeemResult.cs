/*
 * Holds an integer Resources array, the result shape for redeeming.
 */
namespace DG.Commands.Net
{
	public class RedeemResult
	{
		public RedeemResult()
		{
		}
		
		public int[] Resources{get;set;}
	}
}
