/// <summary>
/// The outside platforms a player's account can be linked with; sent to the server as its number.
/// </summary>
public enum ExternalPlatform
{
	GooglePlayGameServices,
	Facebook
}
