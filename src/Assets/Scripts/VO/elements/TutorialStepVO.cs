/*
 * Serializable tutorial step: an id, a name and an array of actions.
 */
using System;

namespace DG.VO
{
	[Serializable()]
	public class TutorialStepVO : IItemVO
	{
		public TutorialStepVO() : base() { }

		public int id { get; set; }
		public string name { get; set; }

		public ActionVO[] Actions { get; set; }
	}
}
