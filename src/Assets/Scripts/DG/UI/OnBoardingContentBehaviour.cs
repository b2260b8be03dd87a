/*
 * Runs a step-by-step onboarding sequence over the HUD camera. Step objects are shown one at a
 * time, and each click of the shared next button logs an analytics event for the step just
 * finished and then advances. The click on step 5 opens a name-input popup, after which the
 * sequence reports completion and destroys itself. Awake zooms the map out, marks the first
 * stronghold destroyed and schedules Reset for 2.5 seconds later; step 4 restores the stronghold.
 * Reset, OnNext and ShowNextStep all use currentStep and tapToContinueLabel, so the old label
 * tween is killed before a new one starts.
 */
using UnityEngine;
using DG.Core;
using DG.Gameplay;
using DG.VO;
using DG.Model;
using Zenrorel.Core;
using DG.Stats;
using Holoville.HOTween;

namespace DG.UI
{
    class OnBoardingContentBehaviour : DGBehaviour
    {		
		public GameObject[] steps;
		public tk2dUIItem nextButton;

		/// <summary>
		/// Index into steps of the visible step. ShowNextStep increments it and Reset sets it back
		/// to 0.
		/// </summary>
		private int currentStep;

		private NameInputBehavior nameInputPopup;
		private GameObject hudGameObject;
		private string playerName;
		/// <summary>
		/// Label of the visible step whose colour is looped. It is kept so its tween can be killed
		/// on advance or destroy.
		/// </summary>
		private tk2dTextMesh tapToContinueLabel;
		private MapModel mapModel;

		private void Awake()
		{
			mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
			GetComponent<tk2dCameraAnchor>().AnchorCamera = DungeonGame.HUDCamera.GetComponent<Camera>();
			nextButton.OnClick += OnNext;

			DungeonGame.Instance.mapGestures.Scale = 0.5f;
			DungeonGame.Instance.mapGestures.idealScale = 0.5f;

			currentStep = 0;
		
			foreach (GameObject step in steps)
			{
				step.SetActive(false);
			}

			// Takes the first building listed under the Stronghold category and shows it destroyed
			// during the tutorial. Case 4 of OnNext sets it back to Default.
			BuildingBehaviour stronghold = mapModel.BuildingsByCategory[BuildingCategory.Stronghold][0].Building;
			stronghold.State = BuildingBehaviour.BuildingState.Destroyed;
			// Every step stays hidden until Reset runs, 2.5 seconds after Awake.
			Invoke("Reset",2.5f);
            
		}

		/// <summary>
		/// Restarts from step 0: hides every step, shows the first one and starts the colour tween
		/// on that step's child named TapTocontinueLabel.
		/// </summary>
		public void Reset()
		{
			gameObject.SetActive(true);

			currentStep = 0;
			foreach (GameObject step in steps)
			{
				step.SetActive(false);
			}
			steps[currentStep].SetActive(true);

            if(tapToContinueLabel != null)
                HOTween.Kill(tapToContinueLabel);
            
			Color color = new Color(0.5f, 0.5f, 0.5f);
			tapToContinueLabel = steps[currentStep].transform.Find("TapTocontinueLabel").GetComponent<tk2dTextMesh>();
			// Loops(-1, Yoyo) fades the label colour to mid grey and back, with 1-second legs,
			// until HOTween.Kill is called on it.
			HOTween.To(tapToContinueLabel, 1f, new TweenParms().Prop("color", color).Loops(-1, LoopType.Yoyo));
			Singleton<PopupManager>.Instance.backgroundOverlay.SetActive(true);
		}

		private void OnNext() 
		{
			Singleton<PopupManager>.Instance.backgroundOverlay.SetActive(false);
		    
            if(tapToContinueLabel != null)
                HOTween.Kill(tapToContinueLabel);
            
			// The button stays hidden while the step's action runs. ShowNextStep shows it again;
			// the name popup and close paths leave it hidden.
			nextButton.gameObject.SetActive(false);

			if (steps.Length - 1 >= currentStep)
			{
				switch (currentStep)
				{
					case 0:
						{
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Arrived_Completed);
							ShowNextStep();
							break;
						}

					case 1:
						{
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Smoke_Completed);
							// Step 1 hides its content, flies the map to the origin and shows the
							// next step only after 2.5 seconds.
							steps[currentStep].SetActive(false);
							DungeonGame.Instance.mapGestures.FlyTo(Vector3.zero, 1.3f);
							Invoke("ShowNextStep", 2.5f);
							break;
						}

					case 2:
						{
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Message_Completed);
							ShowNextStep();
							break;
						}

					case 3:
						{
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Villain_Completed);
							ShowNextStep();
							break;
						}

					case 4:
						{
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Rebuild_Completed);
							BuildingBehaviour stronghold = Singleton<DataManager>.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.Stronghold][0].Building;
							stronghold.State = BuildingBehaviour.BuildingState.Default;
							ShowNextStep();
							break;
						}

					case 5:
						{
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Traditions_Completed);
							steps[currentStep].SetActive(false);
							// Step 5 does not advance; it opens the name popup, and the popup's
							// completion closes the onboarding.
							ShowNamePopup();
							break;
						}
					default:
						ShowNextStep();
						break;
				}
			}
			else
			{
				ClosePopUp();
			}

		}

		/// <summary>
		/// Hides the current step, shows the following one if it exists, increments currentStep,
		/// then tweens the TapTocontinueLabel of the step now at currentStep. It also re-enables
		/// the overlay and the next button that OnNext hid.
		/// </summary>
		private void ShowNextStep()
		{

			Singleton<PopupManager>.Instance.backgroundOverlay.SetActive(true);
			nextButton.gameObject.SetActive(true);

			steps[currentStep].SetActive(false);
			if (steps.Length - 1 >= currentStep + 1)
			{
				steps[currentStep + 1].SetActive(true);
			}
			currentStep++;

			Color color = new Color(0.5f, 0.5f, 0.5f);
			tapToContinueLabel = steps[currentStep].transform.Find("TapTocontinueLabel").GetComponent<tk2dTextMesh>();
			HOTween.To(tapToContinueLabel, 1f, new TweenParms().Prop("color", color).Loops(-1, LoopType.Yoyo));
		}

		private void ShowNamePopup()
		{
			GameObject content = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/NameInput"));
			nameInputPopup = content.GetComponent<NameInputBehavior>();
			nameInputPopup.OnComplete += OnNameInputcomplete;
			Singleton<PopupManager>.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WF_POPUP_TITLE_11"), content);
		}

		/// <summary>
		/// Unsubscribes before reading the name, so this handler runs at most once per popup. It
		/// then stores the entered text and closes.
		/// </summary>
		private void OnNameInputcomplete()
		{
			AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_Name_Completed);
			nameInputPopup.OnComplete -= OnNameInputcomplete;
			playerName = nameInputPopup.nameInput.Text;

			ClosePopUp();
		}



		/// <summary>
		/// Reports the tutorial action complete and destroys this object; OnDestroy then hides the
		/// overlay and kills the tween.
		/// </summary>
		private void ClosePopUp()
		{
			ActionManager.i.ActionCompleted();
			Destroy(gameObject);
		}

		private void OnDestroy()
		{
			// The overlay is null-checked because OnDestroy can run during teardown.
			if (Singleton<PopupManager>.Instance.backgroundOverlay != null)
			{
				Singleton<PopupManager>.Instance.backgroundOverlay.SetActive(false);
			}

			if (tapToContinueLabel != null)
			{
				HOTween.Kill(tapToContinueLabel);
			}

			nextButton.OnClick -= OnNext;
		}
    }
}
