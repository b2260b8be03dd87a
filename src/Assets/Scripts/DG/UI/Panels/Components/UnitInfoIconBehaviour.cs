/*
 * Holds references to a unit icon's count label, unit sprite and egg sprite.
 */
using DG.Core;
using UnityEngine;

namespace DG.UI.Panels.Components
{
	public class UnitInfoIconBehaviour : DGBehaviour
	{
		public tk2dTextMesh countLabel;
		public tk2dSprite unitIcon;
		public tk2dSprite eggIcon;
	}
}
