/// <summary>
/// Offers shown to the player; the trailing NumberOfEnums (2) counts them for loops.
/// </summary>
public enum Offer
{
	StarterPack,
	RateUs,
	NumberOfEnums
}
