/*
 * Fills the panel with one row per bastion. It copies a hidden template row and stacks the copies
 * downward.
 */
using System.Collections.Generic;

using DG.Core;
using DG.UI.Panels.Components;
using DG.VO;

using UnityEngine;

namespace DG.UI.Panels
{
	/// <summary>
	/// The troops of the player: one row per bastion with the units it holds.
	/// </summary>
	public class TroopsPanelBehaviour : DGBehaviour
	{
		private const int itemYSpacing = 150;

		public TroopsPanelItemBehaviour item;
		public Transform content;
		public tk2dTextMesh InfoLabel;

		public void init(List<IDictionary<UnitVO, int>> bastions)
		{
			// The info label shows only when the list of bastions is empty.
			InfoLabel.gameObject.SetActive(bastions.Count == 0);
			// Hides the template so that only its copies are seen.
			item.gameObject.SetActive(false);

			for (int i = 0; i < bastions.Count; i++)
			{
				GameObject go = Instantiate(item.gameObject);
				go.SetActive(true);
				go.transform.parent = content;
				// Row i goes to y = -150 * i, so the third row sits at -300.
				go.transform.localPosition = new Vector3(0, -i * itemYSpacing, -10);

				TroopsPanelItemBehaviour bastionItem = go.GetComponent<TroopsPanelItemBehaviour>();
				bastionItem.init(bastions[i]);
			}

			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}
	}
}
