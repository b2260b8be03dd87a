/// <summary>
/// Attack targets; None, Undefined and Both share 0, so they compare equal.
/// </summary>
public enum AttackType
{
	None = 0,
	Undefined = None,
	Both = None,
	Ground = 1,
	Air = 2
}
