/*
 * Declares a component with no members beyond those inherited from DGBehaviour.
 */
using DG.Core;
using DG.View.ButtonBehaviour;
using UnityEngine;

namespace DG.UI.Panels
{
	public class HatchPanelBehaviour : DGBehaviour
	{
	}
}
