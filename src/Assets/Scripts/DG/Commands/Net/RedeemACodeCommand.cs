/*
 * Submits a redeem code under the code key and forwards the caller's success and error handlers.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class RedeemACodeCommand:GameSparksEventCommand
	{
		public RedeemACodeCommand(string code, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler):base("RedeemACodeR",successHandler,errorHandler)
		{
			SetData(code);
		}
		
		private void SetData (string code)
		{
			AddStringData("code",code);
		}
	}
	
}
