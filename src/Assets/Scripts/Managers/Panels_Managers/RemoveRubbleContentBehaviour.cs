/*
 * Popup content that exposes its OK button as a plain OnClick event: a click closes the current
 * popup and then raises the event, but only when a listener is attached. OnDestroy drops all
 * listeners.
 */
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.UI;
using DG.Model;
namespace DG.UI
{
    public class RemoveRubbleContentBehaviour : MonoBehaviour
    {
        public tk2dUIItem OkButton;
        public tk2dTextMesh rewardAmountLbl;
        public tk2dTextMesh costAmountLbl;
        public tk2dTextMesh textLbl;


        public event System.Action OnClick;

        void Start()
        {
            OkButton.OnClick += ProcessClick;
        }

        void ProcessClick()
        {
            // With no listener the click does nothing and the popup stays open.
            if (OnClick != null)
            {
                PopupManager.Instance.CloseButtonClicked();
                OnClick();
            }
        }

        void OnDestroy()
        {
            OnClick = null;
        }

    }
}
