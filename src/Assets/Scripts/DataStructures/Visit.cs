using System;

namespace DG.DataStructures
{
	/// <summary>
	/// A visit to a friend's dungeon: visitor, friend and its map.
	/// </summary>
	[Serializable()]
	public class Visit
	{
		public Visit() : base() {}

		public string AttackerUserId { get; set; }
		public int AttackerHouseId { get; set; }
		public string TargetUserId { get; set; }
		public string TargetUserName { get; set; }
		public int TargetUserHouseId { get; set; }
		public int TargetUserTrophies { get; set; }
		public bool TargetUserIsLiked { get; set; }
		public int TargetUserLikes { get; set; }
		public Map Map { get; set; }
	}
}
