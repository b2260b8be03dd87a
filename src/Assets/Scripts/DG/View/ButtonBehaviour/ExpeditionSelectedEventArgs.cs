using System;
using DG.VO;

namespace DG.View.ButtonBehaviour
{
	/// <summary>
	/// The expedition chosen on an expedition button.
	/// </summary>
	public class ExpeditionSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// The chosen expedition, read by the event's receiver.
		/// </summary>
		public ExpeditionVO vo;

		public ExpeditionSelectedEventArgs(ExpeditionVO vo)
		{
			this.vo = vo;
		}
	}
}
