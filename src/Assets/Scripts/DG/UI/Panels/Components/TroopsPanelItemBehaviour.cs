/*
 * Shows a row of unit icons with "xN" counts, cloned from the unitIcon template, for a
 * unit-to-count map.
 */
using DG.Core;
using DG.VO;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace DG.UI.Panels.Components
{
	public class TroopsPanelItemBehaviour : DGBehaviour
	{
		public UnitInfoIconBehaviour unitIcon;
		public Transform content;
		public tk2dTextMesh title;
		public tk2dTextMesh InfoLabel;

		public void init(IDictionary<UnitVO,int> units)
		{
			// A null or empty map leaves InfoLabel visible as the row's only content.
			if(units != null && units.Count > 0)
			{
				InfoLabel.gameObject.SetActive(false);
			}
			UnitInfoIconBehaviour icon;
			int i = 0;

			// A null map is treated as empty, so no icons are created.
			foreach(KeyValuePair<UnitVO,int> pair in units ?? new Dictionary<UnitVO,int>())
			{
				GameObject go = Instantiate(unitIcon.gameObject);
				go.transform.parent = content.transform;
				go.transform.localScale = new Vector3(0.8f,0.8f,1f);
				// Icons sit 80 units apart starting at x 80. For example, the third pair (i = 2)
				// lands at x 240.
				go.transform.localPosition = new Vector3(80+ (i*80),50f,-15f);

				icon = go.GetComponent<UnitInfoIconBehaviour>();

				icon.unitIcon.SetSprite(pair.Key.IconName);
				icon.countLabel.text = "x" + pair.Value;
				i++;
			}
		}
	}
}
