/*
 * Slides a row of building action buttons on and off screen by tweening its camera anchor, and
 * centres the active buttons in one row each time the row appears. Start gathers the buttons,
 * hides them all and creates the building name label, so it has to run before ShowMenu or
 * FindButton. Calling ShowMenu while the row is already visible hides it first and shows it again
 * from OnHideComplete. While a tutorial is running, only the button last matched by FindButton and
 * the hurry button stay enabled.
 */
using DG.Core;
using DG.Utils;
using DG.Model;

using Holoville.HOTween;

using UnityEngine;

namespace DG.UI
{
	public class BuildingMenu : MonoBehaviour
	{
		public tk2dTextMesh infoLabel;
		
		public tk2dUIItem infoButton;
		public tk2dUIItem trainButton;
		public tk2dUIItem hurryButton;
		public tk2dUIItem cancelButton;
		public tk2dUIItem upgradeButton;
		public tk2dUIItem collectButton;
		public tk2dUIItem removeButton;
		public tk2dUIItem workerButton;
		public tk2dUIItem shareTroopsButton;
		public tk2dUIItem researchButton;
		public tk2dUIItem expeditionButton;
		public tk2dUIItem hatchButton;
		public tk2dUIItem showVideoButton;
		
		public tk2dTextMesh collectLabel;
		public tk2dTextMesh cancelLabel;
		public tk2dTextMesh hurryLabel;
		public tk2dSprite hurrySprite;

		public PriceLabelWithIconBehaviour rubblePriceLabel;

        public tk2dUIItem claimButton;
        public tk2dUIItem challengeButton;

		public tk2dTextMesh buildingLabel { get; set; }
		
		private bool isMenuVisible;
		private bool mustShowMenu;
		private tk2dUIItem[] buttons;
		private string allowButtonName;

		public float spacing = 15;
		public float childWidth = 56;
		
		void Start()
		{
			// Array order is the left-to-right order Distribute uses when placing the active
			// buttons.
			buttons = new tk2dUIItem[] {
				infoButton, 
				cancelButton, 
				upgradeButton, 
				trainButton, 
				researchButton, 
				collectButton,
				removeButton,
				hurryButton,
				workerButton,
				claimButton,
                challengeButton,
			    shareTroopsButton,
                hatchButton,
                expeditionButton,
                showVideoButton
			};
			
			DisableButtons();
			
			// If no prefab exists at this Resources path, Load returns null and Instantiate
			// throws.
			buildingLabel = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Label/BuildingNameLabel"))).GetComponent<tk2dTextMesh>();
			
			buildingLabel.text = string.Empty;
			buildingLabel.gameObject.SetActive(false);
		}

		

		private void DisableButtons()
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].gameObject.SetActive(false);
			}
		}
		
		public void ShowMenu()
		{
			//already showing but building changes
			if (isMenuVisible == true)
			{
				// The flag makes OnHideComplete call ShowMenu again once the slide-out ends, so a
				// change of building plays as out, then in.
				mustShowMenu = true;
				HideMenu();
			}
			else
			{
				tk2dCameraAnchor anchor = GetComponent<tk2dCameraAnchor>();

				TweenParms tweenParams = new TweenParms();
				tweenParams.Prop("AnchorOffsetPixels", new Vector2(0, 90));
				tweenParams.Ease(EaseType.EaseInSine);
                tweenParams.OnComplete(OnShowComplete);

				HOTween.To(anchor, 0.1f, tweenParams);
				Distribute();
				// Set immediately rather than waiting for OnShowComplete, so a second ShowMenu
				// during the 0.1 s slide-in takes the hide-then-show path.
				isMenuVisible = true;
			}
		}

		public void HideMenu()
		{
			// this != null uses Unity's overloaded comparison, which is false for a destroyed
			// component, so a call after destruction does nothing.
			if (isMenuVisible && this != null)
			{
				tk2dCameraAnchor anchor = GetComponent<tk2dCameraAnchor>();

				TweenParms tweenParams = new TweenParms();
				tweenParams.Prop("AnchorOffsetPixels", new Vector2(0, -140));
				tweenParams.Ease(EaseType.EaseInSine);
                tweenParams.OnComplete(OnHideComplete);
				HOTween.To(anchor, 0.1f, tweenParams);
			}
		}
		
		private void OnHideComplete()
		{
			isMenuVisible = false;			

			if (mustShowMenu)
			{
				mustShowMenu = false;
				ShowMenu();
			}
		}
		
        private void OnShowComplete()
        {
			isMenuVisible = true;
        }
		
		
		private void Distribute()
		{
			int visibleCount = 0;
			float count = 1;
			
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i].gameObject.activeInHierarchy)
				{
					visibleCount++;
				}
			}
			
			// Example with childWidth 56 and 3 active buttons: pivot = 84 + 28 = 112, giving x
			// positions of -56, 0 and 56.
			float pivot = visibleCount * childWidth / 2 + childWidth / 2;
			
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i].gameObject.activeInHierarchy)
				{
					buttons[i].transform.localPosition = new Vector3(count * childWidth - pivot, 0, 0);
					count++;
				}

				// This check runs for every button, active or not. While any tutorial step
				// remains, only the button whose name equals allowButtonName stays enabled.
				if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0 && buttons[i].gameObject.name != allowButtonName)
				{
					buttons[i].enabled = false;
				}
				else
				{
					buttons[i].enabled = true;
				}
			}
			// Re-enabled after the loop so the hurry button works even when the tutorial check
			// disabled it.
			hurryButton.enabled = true;
        }

        public tk2dUIItem FindButton(string name)
        {
            foreach (tk2dUIItem button in buttons)
            {
                if (button.gameObject.name == name)
                {
					// The matched name becomes the one button Distribute leaves enabled during the
					// tutorial, so call FindButton before ShowMenu. A miss returns null and keeps
					// the previous name.
					allowButtonName = name;
                    return button;
                }
            }

            return null;
        }

    }
}
