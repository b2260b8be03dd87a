using System;
using System.Collections.Generic;
using DG.VO;

namespace DG.DataStructures
{
	/// <summary>
	/// The saved state of the player, as the server gives it at load: account, resources [gems, gold, food, mana],
	/// dungeon map, researches, tutorial, offers, defense reports, quests and PVE battles.
	/// </summary>
	[Serializable()]
	public class SaveGame
	{
		public SaveGame() : base() {}

		public string UserId { get; set; }
		public string UniqId { get; set; }
		public string DisplayName { get; set; }
		public bool IsPayingUser { get; set; }
		public int[] Resources { get; set; }
		public int[] MaxResources { get; set; }
		public int Trophies { get; set; }
		public int HouseId { get; set; }
		public Map Map { get; set; }
		public bool HasTroopsRequests { get; set; }
		public int LastConnectionTime { get; set; }
		public int Immunity { get; set; }
		public int Likes { get; set; }
		public int CyclesCount { get; set; }
		public int PVEsCount { get; set; }
		public int QuestsCount { get; set; }
		public bool ChatEnabled { get; set; }
		public bool ShowWelcomeBackPanel { get; set; }
		public UnitResearchVO[] UnitResearches { get; set; }
		public TutorialStepVO[] Tutorial { get; set; }
		public OfferVO[] Offers { get; set; }
		public BattleResult[] DefenseReports { get; set; }
		public QuestVO[] Quests { get; set; }
		public BattleMenuVO[] PVEs { get; set; }
		public Dictionary<string, string> UserTags { get; set; }
	}
}
