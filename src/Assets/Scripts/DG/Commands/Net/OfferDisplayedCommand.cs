/*
 * Reports that an offer was shown, sending the Offer enum's integer value as offerId.
 */
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	public class OfferDisplayedCommand : GameSparksEventCommand
	{
		public OfferDisplayedCommand(Offer offer):base("OfferDisplayedR")
		{
			SetData( offer);
		}
		
		private void SetData(Offer offer)
		{
			AddNumberData("offerId", (int) (offer));
		}
	} 
}
