using System;

namespace DG.VO
{
	/// <summary>
	/// One action of a tutorial step, run by the ActionManager
	/// </summary>
	[Serializable()]
	public class ActionVO
	{
		public ActionVO() : base() { }

		public SystemAction Type { get; set; }
		public string[] Params { get; set; }
	}
}
