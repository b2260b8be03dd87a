/// <summary>
/// Groups of units by role; NumberOfEnums is 4, counting the real categories.
/// </summary>
public enum UnitCategory
{
	BastionTroop,
	Worker,
	HouseTroop,
	Dragon,
	NumberOfEnums
}
