/// <summary>
/// Unit movement layer; NumberOfEnums is last, so its value (2) equals the real count.
/// </summary>
public enum MovementType
{
	Ground,
	Air,
	NumberOfEnums
}
