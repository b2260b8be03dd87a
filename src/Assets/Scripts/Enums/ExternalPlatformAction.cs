/// <summary>
/// What the server does when an external account is linked: only check it, or update the account already linked.
/// </summary>
public enum ExternalPlatformAction
{
	Check,
	UpdateExisting
}
