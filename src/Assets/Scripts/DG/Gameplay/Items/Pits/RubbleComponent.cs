/*
 * Drives the removal of a rubble, from the building menu to its disappearance from the map. Enable
 * and Disable fill and clear the shared BuildingMenu and attach or detach its button handlers. A
 * remove click sends DestroyRubbleCommand, and only when it completes does StartDestruction begin
 * the once-a-second countdown in CheckState. When the countdown reaches zero, or a hurry command
 * completes, EndDestruction detaches the rubble from its block, rebuilds path finding and
 * deactivates the game object. A cancel sends StopDestroyRubbleCommand and, on completion, puts
 * the state back to Ready.
 */
using System;
using DG.Commands.Net;
using DG.Core;
using DG.Model;
using DG.UI;
using DG.Utils;
using DG.VO;
using UnityEngine;

namespace DG.Gameplay.Items.Pits
{
	/// <summary>
	/// Removal of a rubble: menu of the selected rubble (remove, hurry, cancel) and removal countdown.
	/// </summary>
	public class RubbleComponent : DGBehaviour
	{
		/// <summary>
		/// Ready means the menu offers removal; InProgress means a countdown runs and the menu
		/// offers hurry and cancel.
		/// </summary>
		public enum DestructionState
		{
			Ready,
			InProgress
		}

		public DestructionState state;

		/// <summary>
		/// Seconds left in the removal: CheckState lowers it by one each second, and the hurry
		/// price is computed from it.
		/// </summary>
		public int destructionDuration { get; private set; }

		private RubbleBehaviour rubbleBehaviour;
		private BuildingMainComponent mainComponent;
		private tk2dTextMesh timeLabel;
		private GemsPopupContentBehaviour buyResourcesContent;

		private UserModel userModel;
		private MapModel mapModel;

		/// <summary>
		/// Every later method uses these four references without null checks, so RubbleBehaviour
		/// and BuildingMainComponent must sit on this same game object.
		/// </summary>
		private void Awake()
		{
			userModel = DataManager.Instance.Get<UserModel>();
			mapModel = DataManager.Instance.Get<MapModel>();
			rubbleBehaviour = gameObject.GetComponent<RubbleBehaviour>();
			mainComponent = gameObject.GetComponent<BuildingMainComponent>();
		}

		/// <summary>
		/// Starts the removal of the rubble for the given duration in seconds (none when the duration is not positive).
		/// </summary>
		public void StartDestruction(int duration)
		{
			destructionDuration = duration;
			// Stopping any running countdown first keeps a repeated call from running two loops
			// that would each lower the duration.
			CancelInvoke("CheckState");

			if (destructionDuration > 0)
			{
				state = DestructionState.InProgress;

				// The label is created once, placed 140 units below the rubble, and reused by
				// later removals.
				if (timeLabel == null)
				{
					timeLabel = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Label/BuildingNameLabel"))).GetComponent<tk2dTextMesh>();
					timeLabel.transform.parent = transform;
					timeLabel.transform.localPosition = new Vector3(0f, -140f, -10f);
				}
				timeLabel.gameObject.SetActive(true);

				// The first tick runs at once: with a duration of 3 the ticks give 2, then 1, then
				// 0, so EndDestruction runs on the third tick, about 2 seconds later.
				InvokeRepeating("CheckState", 0f, 1f);
			}
			else
			{
				// A duration of zero or less, such as the -1 passed after a cancel, leaves the
				// rubble ready with no countdown.
				state = DestructionState.Ready;
			}
		}

		private void CheckState()
		{
			if (state == DestructionState.InProgress)
			{
				destructionDuration--;

				if (destructionDuration <= 0)
				{
					EndDestruction();
				}
				else
				{
					timeLabel.text = DG.Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(destructionDuration));
				}
			}
		}

		private void EndDestruction()
		{
			CancelInvoke("CheckState");
			state = DestructionState.Ready;
			mainComponent.UnSelect();

			if (timeLabel != null)
			{
				timeLabel.gameObject.SetActive(false);
			}

			SoundManager.i.PlaySound(SoundManager.i.sfx_construction_complete);

			// The block is found by the rubble's node coordinates; detaching the rubble and then
			// rebuilding the graph opens that node to paths.
			Block block = mapModel.GetBlock(rubbleBehaviour.MapPositionComponent.NodeCoords.X, rubbleBehaviour.MapPositionComponent.NodeCoords.Y);
			block.DetachRubble();
			mapModel.UpdatePathFindingGraph();

			// The object is deactivated, not destroyed.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Handlers are added with +=, so each Enable must be matched by a Disable, or a single
		/// click would call a handler twice.
		/// </summary>
		public void Enable()
		{
			BuildingMenu menu = mainComponent.BuildingMenu;

			menu.infoLabel.text = rubbleBehaviour.RubbleData.LocalizedName();

			if (state == DestructionState.Ready)
			{
				menu.removeButton.gameObject.SetActive(true);
				menu.removeButton.OnClick += OnRemoveClicked;
				menu.rubblePriceLabel.SetPrice(rubbleBehaviour.RubbleData.Cost);
			}
			else
			{
				menu.hurryButton.gameObject.SetActive(true);
				menu.hurryButton.OnClick += HurryUp;
				// The gem price is computed when the menu opens and is not refreshed while it
				// stays open.
				menu.hurryLabel.text = DG.Utils.Utils.TimeToGems(destructionDuration) + string.Empty;

				menu.cancelButton.gameObject.SetActive(true);
				menu.cancelButton.OnClick += OnCancelClicked;
				menu.cancelLabel.text = Language.Get("WF_GENERAL_BUTTON_5");
				menu.cancelLabel.maxChars = menu.cancelLabel.text.Length;
			}
		}

		public void Disable()
		{
			BuildingMenu menu = mainComponent.BuildingMenu;

			// With no menu, Disable does nothing.
			if (menu == null)
			{
				return;
			}

			menu.infoLabel.text = string.Empty;

			menu.removeButton.gameObject.SetActive(false);
			menu.hurryButton.gameObject.SetActive(false);
			menu.cancelButton.gameObject.SetActive(false);

			menu.removeButton.OnClick -= OnRemoveClicked;
			menu.hurryButton.OnClick -= HurryUp;
			menu.cancelButton.OnClick -= OnCancelClicked;
		}

		private void OnRemoveClicked()
		{
			// HasEnoughResources returns an int: 1 removes the rubble at once, 0 opens the gems
			// popup, and any other value does nothing here.
			int hasEnoughResources = userModel.HasEnoughResources(rubbleBehaviour.RubbleData.Cost);

			if (hasEnoughResources == 1)
			{
				DestroyRubble(false);
			}
			else if (hasEnoughResources == 0)
			{
				buyResourcesContent = ((GameObject)Instantiate(Resources.Load("Prefabs/Popups/FinishNowContent"))).GetComponent<GemsPopupContentBehaviour>();
				buyResourcesContent.ComputeMissingResources(rubbleBehaviour.RubbleData.Cost, "RemoveRubble");
				// Paying in the popup resends the removal with convertMissingResources set, so the
				// missing resources are paid in gems.
				buyResourcesContent.OnClick += OnBuyResourcesClicked;

				PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_6"), buyResourcesContent.gameObject);
			}
		}

		private void OnBuyResourcesClicked()
		{
			DestroyRubble(true);
		}

		private void DestroyRubble(bool convertMissingResources)
		{
			DestroyRubbleCommand command = new DestroyRubbleCommand(
				rubbleBehaviour.MapPositionComponent.NodeCoords.X,
				rubbleBehaviour.MapPositionComponent.NodeCoords.Y,
				rubbleBehaviour.RubbleData.id,
				convertMissingResources);
			command.Completed += OnDestroyRubbleComplete;
			command.Execute();
		}

		private void OnDestroyRubbleComplete(object sender, EventArgs e)
		{
			((DestroyRubbleCommand)sender).Completed -= OnDestroyRubbleComplete;

			// The countdown starts only once the command completes, with the duration from the
			// rubble data; Select reopens the menu in its new state.
			StartDestruction(rubbleBehaviour.RubbleData.DestructionTime);
			mainComponent.Select();
		}

		private void HurryUp()
		{
			// A four-entry cost with the gem price of the remaining seconds in its first entry
			// only.
			int[] cost = new int[] { DG.Utils.Utils.TimeToGems(destructionDuration), 0, 0, 0 };

			if (userModel.HasEnoughResources(cost) == 1)
			{
				SpeedUpRubbleCommand command = new SpeedUpRubbleCommand(
					rubbleBehaviour.MapPositionComponent.NodeCoords.X,
					rubbleBehaviour.MapPositionComponent.NodeCoords.Y,
					rubbleBehaviour.RubbleData.id);
				command.Completed += OnHurryComplete;
				command.Execute();
			}
			else
			{
				GameObject popupContent = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
				// The absolute gap between the gems held and the gem entry of the cost, passed to
				// the buy-gems popup.
				int diff = Mathf.Abs(userModel.GetResource(Resource.Diamond) - cost[(int)Resource.Diamond]);
				popupContent.GetComponent<BuyGemsContentBehaviour>().Init("Hurry rubble id: " + rubbleBehaviour.RubbleData.id, diff);
				PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), popupContent);
			}
		}

		private void OnHurryComplete(object sender, EventArgs e)
		{
			((SpeedUpRubbleCommand)sender).Completed -= OnHurryComplete;

			// The gems are subtracted locally, using the seconds still left when the command
			// completes, before the removal ends at once.
			userModel.UpdateResource(Resource.Diamond, -DG.Utils.Utils.TimeToGems(destructionDuration));
			EndDestruction();
		}

		private void OnCancelClicked()
		{
			StopDestroyRubbleCommand command = new StopDestroyRubbleCommand(
				rubbleBehaviour.MapPositionComponent.NodeCoords.X,
				rubbleBehaviour.MapPositionComponent.NodeCoords.Y,
				rubbleBehaviour.RubbleData.id);
			command.Completed += OnCancelComplete;
			command.Execute();
		}

		private void OnCancelComplete(object sender, EventArgs e)
		{
			((StopDestroyRubbleCommand)sender).Completed -= OnCancelComplete;

			// Passing -1 stops the countdown and sets Ready; the label is hidden here because
			// StartDestruction only ever shows it.
			StartDestruction(-1);
			timeLabel.gameObject.SetActive(false);
			mainComponent.Select();
		}
	}
}
