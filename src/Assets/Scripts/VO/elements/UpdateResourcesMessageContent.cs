using System;

namespace DG.VO
{
	/// <summary>
	/// Content of the MAP_UPDATE_RESOURCES message pushed by the server
	/// </summary>
	[Serializable()]
	public class UpdateResourcesMessageContent
	{
		public UpdateResourcesMessageContent() : base() { }

		public Int32[] Resources { get; set; }
		public string Source { get; set; }
	}
}
