/*
 * Shape of the shield purchase reply: immunity time plus a resource array.
 */
namespace DG.Commands.Net
{	
	public class BuyShieldResult
	{
		public BuyShieldResult()
		{ }
		
		public int ImmunityTime { get; set; }
		
		public int[] Resources { get; set; }
	}

}
