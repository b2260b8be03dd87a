/*
 * Chooses how members are picked for serialization: opt-in, opt-out or default.
 */
namespace FullSerializer
{
	public enum fsMemberSerialization
	{
		OptIn,
		OptOut,
		Default
	}
}
