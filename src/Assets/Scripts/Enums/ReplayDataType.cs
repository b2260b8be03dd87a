/// <summary>
/// Sections of replay data; NumberOfEnums equals 4, usable as an array size.
/// </summary>
public enum ReplayDataType
{
	Base,
	DefenderBuildingActions,
	DefenderUnitActions,
	AttackerUnitActions,
	NumberOfEnums
}
