using System;
using DG.VO;

namespace DG.DataStructures
{
	/// <summary>
	/// The players of the game known under the given ids of an external platform.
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
