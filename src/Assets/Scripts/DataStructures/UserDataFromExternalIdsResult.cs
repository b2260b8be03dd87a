using System;

using DG.VO;

namespace DG.DataStructures
{
	/// <summary>
	/// The players of the game found for a list of ids on an external platform (the player's Facebook friends).
	/// </summary>
	[Serializable()]
	public class UserDataFromExternalIdsResult
	{
		public UserDataFromExternalIdsResult() : base() {}

		public int ExternalPlatform { get; set; }
		public string[] ExternalIds { get; set; }
		public UserDataVO[] Users { get; set; }
	}
}
