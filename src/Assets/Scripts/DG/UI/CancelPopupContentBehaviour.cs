/*
 * Forwards a button tap to OnClick and then closes the popup through PopupManager, but only when a
 * listener exists; with no listener the tap does nothing.
 */
using DG.Core;
using DG.UI.Panels;
using DG.Utils;

using Holoville.HOTween;

using UnityEngine;

namespace DG.UI
{
	public class CancelPopupContentBehaviour : MonoBehaviour
	{
		public tk2dUIItem button;
		public tk2dTextMesh textLbl;

		public event System.Action OnClick;

		void Start ()
		{
			button.OnClick += ProcessClick;
		}

		private void ProcessClick ()
		{
			if (OnClick != null)
            {
				OnClick ();
				PopupManager.Instance.CloseButtonClicked ();
            }
		}

		void OnDestroy ()
		{
			OnClick = null;
		}
	}
}
