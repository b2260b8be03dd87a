/// <summary>
/// Kinds of player actions that quests track, covering building, combat, resources and social
/// goals; NumberOfEnums, placed last, equals 14.
/// </summary>
public enum QuestEvent
{
	BuildBuilding,
	CollectResources,
	UpgradeBuilding,
	RemoveRubble,
	ReachBlocksCount,
	TrainTroops,
	BeatPVE,
	BeatPVP,
	ReachTrophies,
	ConnectToFacebook,
	CompleteTutorial,
	ReachLikesCount,
	GiveLikesCount,
	ReachFacebookInvitationsCount,
	NumberOfEnums
}
