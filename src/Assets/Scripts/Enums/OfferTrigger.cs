/// <summary>
/// Moments that can trigger an offer; NumberOfEnums is 4, the number of triggers.
/// </summary>
public enum OfferTrigger
{
	ShopClosed,
	WorkerPanelClosed,
	FreeWorkerClosed,
	AfterBattleWon,
	NumberOfEnums
}
