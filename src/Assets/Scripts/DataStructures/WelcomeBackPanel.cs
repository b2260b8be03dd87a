using System;

namespace DG.DataStructures
{
	/// <summary>
	/// The content of the welcome back panel, in the asked language.
	/// </summary>
	[Serializable()]
	public class WelcomeBackPanel
	{
		public WelcomeBackPanel() : base() {}

		public string Title { get; set; }
		public string Content { get; set; }
	}
}
