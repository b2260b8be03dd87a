/*
 * Shows an array of tutorial pages one at a time. Awake resets to the first page outside help
 * mode, anchors to the HUD camera and wires the buttons. Reset can be called again to restart, and
 * help mode enables Back and Close. Pressing Next on the last page hides the whole popup.
 */
using UnityEngine;
using DG.Core;
using DG.Gameplay;


namespace DG.UI
{
	class TutorialPopupBehaviour : DGBehaviour
	{
		public GameObject[] steps;
		public tk2dUIItem nextButton;
		public tk2dUIItem backButton;
		public tk2dUIItem closeButton;

		bool isHelpMode;

		int currentStep;

		void Awake()
		{
			Reset(false);

			GetComponent<tk2dCameraAnchor>().AnchorCamera = DungeonGame.HUDCamera.GetComponent<Camera>();
			nextButton.OnClick += OnNext;
			backButton.OnClick += OnBack;
			closeButton.OnClick += OnClose;
		}

		public void Reset(bool helpMode)
		{
			isHelpMode = helpMode;
			gameObject.SetActive(true);
			nextButton.gameObject.SetActive(true);
			currentStep = 0;
			foreach (GameObject stepObject in steps)
				stepObject.SetActive(false);
			// steps must hold at least one page.
			steps[currentStep].SetActive(true);
			backButton.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(isHelpMode);
		}

		void OnNext()
		{
			// With four steps, Next advances while currentStep is below 3; at 3 it closes the
			// popup.
			if (steps.Length - 1 > currentStep)
			{
				steps[currentStep].SetActive(false);
				steps[currentStep + 1].SetActive(true);
				++currentStep;
				backButton.gameObject.SetActive(isHelpMode);
				// In help mode Next is hidden on the last page, leaving Close as the exit.
				if (isHelpMode && currentStep == steps.Length - 1)
				{
					nextButton.gameObject.SetActive(false);
				}
			}
			else
			{
				ClosePopUp();
			}
		}

		void OnBack()
		{
			if (currentStep > 0)
			{
				steps[currentStep].SetActive(false);
				steps[currentStep - 1].SetActive(true);
				--currentStep;
				nextButton.gameObject.SetActive(true);
				if (currentStep == 0)
				{
					backButton.gameObject.SetActive(false);
				}
			}
		}

		void OnClose()
		{
			ClosePopUp();
		}

		void ClosePopUp()
		{
			gameObject.SetActive(false);
		}

		void OnDestroy()
		{
			nextButton.OnClick -= OnNext;
			backButton.OnClick -= OnBack;
			closeButton.OnClick -= OnClose;
		}
	}
}
