/*
 * Tone of a system message shown to the player: positive or negative.
 */
namespace DG
{
	public enum SystemMessageType
	{
		Positive,
		Negative
	}
}
