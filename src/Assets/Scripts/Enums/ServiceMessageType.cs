/// <summary>
/// Kinds of pushed server messages; GameManager parses each ExtCode against these names
/// case-sensitively.
/// </summary>
public enum ServiceMessageType
{
	QUEST_UPDATE,
	MAP_UPDATE_RESOURCES,
	DefenderHand,
	ResourceFound,
	RequestTroops
}
