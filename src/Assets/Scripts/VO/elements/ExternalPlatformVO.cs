using System;

namespace DG.VO
{
	/// <summary>
	/// The id of a user on an external platform (Facebook, Google Play Games)
	/// </summary>
	[Serializable()]
	public class ExternalPlatformVO
	{
		public ExternalPlatformVO() : base() { }

		public string Id { get; set; }
		public ExternalPlatform Platform { get; set; }
	}
}
