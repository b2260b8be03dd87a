/// <summary>
/// Vertical placement for an ad banner, either top or bottom of the screen.
/// </summary>
public enum iAdGravity
{
	TOP,
	BOTTOM
}
