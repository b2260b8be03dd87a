using DG.DataStructures;

namespace DG.Commands.Net
{
	/// <summary>
	/// Start barbarian challenge result.
	/// </summary>
	public class StartBarbarianChallengeResult
	{
		/// <summary>
		/// Plain settable properties with no checks; the array, string and Map properties stay null
		/// until assigned, so readers must check before use.
		/// </summary>
		public int Level { get; set; }
		public string ChallengeId { get; set; }
		public UnitData[] Troops { get; set; }
		public int[] Reward { get; set; }
		public string AttackerUserId { get; set; }
		public string TargetUserId { get; set; }
		public Map Map { get; set; }
		public string TargetUserName { get; set; }
		public int TargetUserTrophies { get; set; }
		public int TargetUserHouseId { get; set; }
		public int TargetUserLikes { get; set; }
		/// <summary>
		/// The target user's research is kept apart from UnitResearches.
		/// </summary>
		public UnitResearchVO[] TargetUserUnitResearches { get; set; }
		public UnitResearchVO[] UnitResearches { get; set; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StartBarbarianChallengeResult"/> class.
		/// </summary>
		public StartBarbarianChallengeResult()
		{
		}
	}
}
