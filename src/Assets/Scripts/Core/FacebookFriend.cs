namespace DG.Core
{
	/// <summary>
	/// A Facebook friend of the player, and whether he has the game.
	/// </summary>
	public class FacebookFriend
	{
		public string Id { get; set; }
		public bool Installed { get; set; }
	}
}
