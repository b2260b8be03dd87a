/*
 * Places a new building, chosen through the static selectedBuildingId, as a preview on the map.
 * SetCurrentBuilding instantiates the prefab on the block that the map model returns for the
 * building's size, attaches arrows, the detection range and the confirm and cancel buttons to it,
 * and flies the camera there. Confirm checks for a free worker, a buildable spot and enough
 * resources before it sends a SetBuildingCommand. When that command completes, the building is
 * added to the map and starts construction. isConfirmed tells OnExit whether the preview must
 * still be torn down and destroyed.
 */
using System;
using UnityEngine;
using DG.Core;
using Zenrorel.Core;
using DG.Model;
using DG.VO;
using DG.Gameplay;
using DG.DataStructures;
using DG.UI;
using PridaTor.AI.PathFinding;
using DG.Commands.Net;
using DG.Gameplay.Items.Units;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the edit game state.")]	
	public class BuildState : BaseBuildState
	{
		/// <summary>
		/// Set from outside this class; OnEnter uses it to look up the BuildingVO, so it must hold
		/// a valid id before the state is entered.
		/// </summary>
		public static int selectedBuildingId;
		
		public tk2dUIItem confirmButton;
		public tk2dUIItem cancelButton;
		
		/// <summary>
		/// Holds the buttons' parent from before AttachButtons moved them onto the preview;
		/// DetachButtons puts them back under it.
		/// </summary>
		Transform orginalButtonHolder;
		BuildingVO buildingData;
		MapModel mapModel;
		
		GemsPopupContentBehaviour buyResourcesContent;
		
		/// <summary>
		/// Becomes true only when a SetBuildingCommand completes; OnExit uses it to decide whether
		/// to keep the preview building or destroy it.
		/// </summary>
		bool isConfirmed;
		
		public BuildState()
		{
		}
		

		
		public override void OnEnter()
		{
			buildingData = Singleton<DataManager>.Instance.Get<GameModel>().Get<BuildingVO>(selectedBuildingId);
			buildingLevel = 0;
			isConfirmed = false;
			
			mapModel = Singleton<DataManager>.Instance.Get<MapModel>();

			// buildingData and mapModel are assigned before base.OnEnter, because
			// SetCurrentBuilding reads both.
			base.OnEnter();
			
			confirmButton.OnClick += confirmButtonOnClick;
			cancelButton.OnClick += cancelButtonOnClick;

			// While any tutorial steps remain, the cancel button is disabled.
			if(Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps.Count > 0)
			{
				cancelButton.enabled = false;
			}
			else
			{
				cancelButton.enabled = true;
			}
			Finish();
		}

		protected override void SetCurrentBuilding()
		{
			// The map model picks a block for a building of this size and returns its coordinates
			// through out parameters; they become the preview's position.
			mapModel.GetNextBlockToBuild(buildingData.Size, out currentX, out currentY);
			
			buildingObject = GameObject.Instantiate(Singleton<DataManager>.Instance.Get<PrefabModel>().BuildingPrefabs[buildingData.id]).GetComponent<BuildingBehaviour>();
			buildingObject.Init(BuildingBehaviour.BuildingBehaviourType.Defense, buildingData, 0, 0, Singleton<DataManager>.Instance.Get<UserModel>().UserId, mapModel.GetBlock(currentX, currentY));
			
			// Set position
			buildingObject.transform.position = mapModel.GetBlockPosition(currentX, currentY, buildingData.Size);
			
			// Set visual to set the alpha to 0.5f
			buildingObject.UpdateLayerSorting();

			BuildingArrows.Instance.Attach(buildingObject);

			DetectionDisplayerComponent detectionDisplayerComponent = buildingObject.gameObject.GetComponent<DetectionDisplayerComponent>();
			if (detectionDisplayerComponent != null)
			{
				detectionDisplayerComponent.Attach(buildingObject);
				detectionDisplayerComponent.SetDetectionRangeVisivility(true, .5f, Color.white);
			}

			AttachButtons();
			ColorBuilding(false);
			SetCameraPosition();
		}

		private void SetCameraPosition()
		{
			Vector3 position = mapModel.GetBlockPosition(currentX, currentY, buildingData.Size);
			// The target keeps the camera's own depth, so only x and y change.
			position.z = Camera.main.transform.position.z;

			DungeonGame.Instance.mapGestures.FlyTo(position, 5f);
		}

		private void confirmButtonOnClick()
		{
			WorkerBehaviour availableWorker;
			if (Singleton<DataManager>.Instance.Get<UnitModel>().HasAvailableWorker(out availableWorker) == true)
			{
				if (mapModel.IsBuildable(currentX, currentY, buildingData.Size) == true)
				{
					// Level 0 costs are used because the new building starts at level 0. A result
					// of 1 sends the command, 0 offers the buy-resources popup, and any other
					// value does nothing.
					int hasEnoughResources = Singleton<DataManager>.Instance.Get<UserModel>().HasEnoughResources(buildingData.Levels[0].Cost);

					if (hasEnoughResources == 1)
					{
						// The last argument is false here and true in BuyResourcesPopupClicked,
						// which is the path taken from the buy-resources popup.
						SetBuildingCommand command = new SetBuildingCommand(buildingData.id, currentX, currentY, false);
						command.Completed += OnSetBuildingCommandComplete;
						command.Execute();
					}
					else if (hasEnoughResources == 0)
					{
						ShowBuyResourcesPopup();
					}
				}
				else
				{
					Singleton<PopupManager>.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, "Not buildable", null, new Color());
				}
			}
			else
			{
				FreeWorkerContentBehaviour freeWorkerContent = PopupHelper.DisplayFreeWorkerPopup("Build").GetComponent<FreeWorkerContentBehaviour>();
				// When the free-worker popup reports a click, the whole confirm check runs again
				// through OnWorkerFreed.
				freeWorkerContent.OnClick += OnWorkerFreed;
			}
		}

		private void OnWorkerFreed()
		{
			confirmButtonOnClick();
		}

		private void OnSetBuildingCommandComplete(object sender, EventArgs e)
		{
			((SetBuildingCommand)sender).Completed -= OnSetBuildingCommandComplete;

			// Marks placement as done, so OnExit keeps the building instead of destroying it.
			isConfirmed = true;
			
			Block block = mapModel.Map.GetNode(currentX, currentY) as Block;
			
			// Update hud
			BuildingArrows.Instance.Detach();
			DetachButtons();

			DetectionDisplayerComponent detectionDisplayerComponent = buildingObject.gameObject.GetComponent<DetectionDisplayerComponent>();
			if (detectionDisplayerComponent != null)
			{
				detectionDisplayerComponent.Detach(buildingObject);
				detectionDisplayerComponent.SetDetectionRangeVisivility(false, .5f, Color.white);
			}

			// The building is registered on its block at level 0 with the level 0 construction
			// time. The path graph is rebuilt afterwards because the block is now occupied.
			mapModel.AddBuilding(buildingObject, buildingData, block, 0, buildingData.Levels[0].ConstructionTime, Singleton<DataManager>.Instance.Get<UserModel>().UserId, false);
			Singleton<DataManager>.Instance.Get<MapModel>().UpdatePathFindingGraph();

			buildingObject.StartConstruction();

			if (Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps.Count > 0)
			{
				ActionManager.i.ConfirmBuildClicked();
			}

			GamePlayState.onEnterSelectedBlock = block;
			DungeonGame.FSM.SendEvent("OnBuildModeExit");
		}
		
		private void ShowBuyResourcesPopup()
		{
			// The content is kept in a field so OnExit can remove its click handler.
			buyResourcesContent = PopupHelper.DisplayBuyResourcesPopup(buildingData.Levels[0].Cost, "BuildFromShop");
			buyResourcesContent.OnClick += BuyResourcesPopupClicked;
		}
		
		private void BuyResourcesPopupClicked()
		{
			SetBuildingCommand command = new SetBuildingCommand(buildingData.id, currentX, currentY, true);
			command.Completed += OnSetBuildingCommandComplete;
			command.Execute();
		}
		
		private void DetachButtons()
		{
			confirmButton.gameObject.transform.parent = orginalButtonHolder.gameObject.transform;
			cancelButton.gameObject.transform.parent = orginalButtonHolder.gameObject.transform;
			
			confirmButton.gameObject.transform.localPosition = new Vector3(-60, 200, -200);
			cancelButton.gameObject.transform.localPosition = new Vector3(60, 200, -200);
			
			confirmButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
		}
		
		private void AttachButtons()
		{
			// The current parent is recorded every time, right before reparenting, so
			// DetachButtons can restore it.
			orginalButtonHolder = confirmButton.gameObject.transform.parent;
			
			confirmButton.gameObject.transform.parent = buildingObject.gameObject.transform;
			cancelButton.gameObject.transform.parent = buildingObject.gameObject.transform;
			
			confirmButton.gameObject.transform.localPosition = new Vector3(108, 360, -200);
			cancelButton.gameObject.transform.localPosition = new Vector3(-101, 360, -200);
			
			confirmButton.gameObject.transform.localScale = new Vector3(2, 2, 1);
			cancelButton.gameObject.transform.localScale = new Vector3(2, 2, 1);
			
			confirmButton.gameObject.SetActive(true);
			cancelButton.gameObject.SetActive(true);
		}
		
		void cancelButtonOnClick()
		{
			BuildingArrows.Instance.Detach();
			DetachButtons();

			DetectionDisplayerComponent detectionDisplayerComponent = buildingObject.gameObject.GetComponent<DetectionDisplayerComponent>();
			if (detectionDisplayerComponent != null)
			{
				detectionDisplayerComponent.Detach(buildingObject);
				detectionDisplayerComponent.SetDetectionRangeVisivility(false, .5f, Color.white);
			}
			
			GameObject.Destroy(buildingObject.gameObject);
			DungeonGame.FSM.SendEvent("OnBuildModeExit");
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			// Without a completed command, the preview still carries the arrows, buttons and range
			// display, so they are detached here and the preview is destroyed.
			if (isConfirmed == false)
			{
				BuildingArrows.Instance.Detach();
				DetachButtons();

				DetectionDisplayerComponent detectionDisplayerComponent = buildingObject.gameObject.GetComponent<DetectionDisplayerComponent>();
				if (detectionDisplayerComponent != null)
				{
					detectionDisplayerComponent.Detach(buildingObject);
					detectionDisplayerComponent.SetDetectionRangeVisivility(false, .5f, Color.white);
				}

				GameObject.Destroy(buildingObject.gameObject);
			}
			

			ColorBuilding(true);

			confirmButton.OnClick -= confirmButtonOnClick;
			cancelButton.OnClick -= cancelButtonOnClick;

			// buyResourcesContent is set only if the buy-resources popup was shown.
			if (buyResourcesContent != null)
			{
				buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
			}	
		}
	}
}
