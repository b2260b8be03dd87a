/*
 * Holds references to the parts of one queued-unit entry (remove button, count, icon, progress
 * bar, time label) and the unit's id, with no behaviour of its own.
 */
using UnityEngine;
using DG.Core;
using DG.VO;
using DG.Model;
using DG.Utils;

namespace DG.UI.Panels.Components
{
	public class QueuedUnitComponentBehaviour : DGBehaviour
	{
		public tk2dUIItem removeButton;
		public tk2dTextMesh countLabel;
		public tk2dSprite unitIcon;
		public tk2dUIProgressBar progressBar;

		public tk2dTextMesh timeLabel;

		public int unitId;
	}
}
