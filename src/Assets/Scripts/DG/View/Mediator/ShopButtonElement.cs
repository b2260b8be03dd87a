/*
 * Groups a shop's main tk2d button with the list of item buttons belonging to it.
 */
using System.Collections.Generic;

namespace DG.View.Mediator
{
	public struct ShopButtonElement
	{
		public tk2dUIItem mainButton;
		public List<tk2dUIItem> items;
	}
}
