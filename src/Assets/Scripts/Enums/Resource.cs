/// <summary>
/// Game currencies and resources; NumberOfEnums (4) gives the count for per-resource arrays.
/// </summary>
public enum Resource
{
	Diamond,
	Gold,
	Food,
	Mana,
	NumberOfEnums
}
