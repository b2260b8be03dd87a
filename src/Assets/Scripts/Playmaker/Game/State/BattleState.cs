/// <summary>
/// Names of the events that the screens send to the game's state machine to lead it into a battle.
/// </summary>
public static class BattleState
{
	/// <summary>
	/// A battle was chosen: the state machine goes to the battle init state.
	/// </summary>
	public const string OnBattleMenuButtonClicked = "OnBattleMenuButtonClicked";
}
