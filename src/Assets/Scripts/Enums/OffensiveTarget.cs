/// <summary>
/// What an attacker may target; NumberOfEnums equals 3, the count of real targets.
/// </summary>
public enum OffensiveTarget
{
	All,
	Buildings,
	Units,
	NumberOfEnums
}
