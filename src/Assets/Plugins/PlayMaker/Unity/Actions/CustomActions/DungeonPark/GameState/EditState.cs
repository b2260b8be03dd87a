/*
 * Edits an existing building at the block given by the static selectedBlockX and selectedBlockY.
 * SetCurrentBuilding plays a sound for the building's category, shows the arrows, the range
 * display and the building menu, and records the building's level; it then detaches the building
 * from its block into buildingObject. Map clicks go through the tutorial ActionManager while
 * tutorial steps remain. A click then switches to another building, collects pending storage
 * resources or leaves edit mode. UpdateBuilding reattaches the building on the current block if
 * that is buildable, otherwise on its origin block, and sends a MoveBuildingCommand when the
 * position has changed; OnExit always runs it with saving on.
 */
using System;
using UnityEngine;
using DG.Core;
using Zenrorel.Core;
using DG.Model;
using DG.VO;
using DG.Gameplay;
using DG.DataStructures;
using DG.Input;
using PridaTor.AI.PathFinding;
using DG.Commands.Net;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the edit game state.")]
	public class EditState : BaseBuildState
	{
		/// <summary>
		/// This is the origin block of the edited building. It must be set before entering, is
		/// updated when another building is clicked, and is compared with currentX and currentY to
		/// detect a move.
		/// </summary>
		public static int selectedBlockX;
		public static int selectedBlockY;
		
		MapModel mapModel;
		
		public EditState()
		{
		}
		
		public override void OnEnter()
		{
			mapModel = Singleton<DataManager>.Instance.Get<MapModel>();

			base.OnEnter();
			
			DungeonGame.Instance.mapGestures.Clicked += MapGesturesClick;

			// Cleared on entry; ProcessClick sets it again when a click ends edit mode outside an
			// editable building.
			GamePlayState.onEnterSelectedBlock = null;
			
			Finish();
		}

		protected override void SetCurrentBuilding()
		{
			// Get building
			currentX = selectedBlockX;
			currentY = selectedBlockY;
			moveBuilding = false;

			Block selectedBlock = mapModel.GetBlock(currentX, currentY);

			// Storage buildings pick their sound by resource id. A storage building with any other
			// resource, or a category without a case, plays nothing.
			switch (selectedBlock.Building.BuildingData.Category)
			{
				case BuildingVO.BuildingCategory.Offensive:
					SoundManager.i.PlaySound(SoundManager.i.sfx_select_bastion);
					break;
				case BuildingVO.BuildingCategory.Upgrade:
					SoundManager.i.PlaySound(SoundManager.i.sfx_select_workshop);
					break;
				case BuildingVO.BuildingCategory.Storage:
					if (selectedBlock.Building.BuildingData.ResourceId == (int)Resource.Gold)
					{
						SoundManager.i.PlaySound(SoundManager.i.sfx_select_gold_storage);
					}
					else if (selectedBlock.Building.BuildingData.ResourceId == (int)Resource.Food)
					{
						SoundManager.i.PlaySound(SoundManager.i.sfx_select_food_storage);
					}
					else if (selectedBlock.Building.BuildingData.ResourceId == (int)Resource.Mana)
					{
						SoundManager.i.PlaySound(SoundManager.i.sfx_select_mana_storage);
					}
					break;
				case BuildingVO.BuildingCategory.Defense:
					SoundManager.i.PlaySound(SoundManager.i.sfx_select_tower);
					break;
				case BuildingVO.BuildingCategory.Residential:
					SoundManager.i.PlaySound(SoundManager.i.sfx_select_house);
					break;
				case BuildingVO.BuildingCategory.Academy:
					SoundManager.i.PlaySound(SoundManager.i.sfx_select_academy);
					break;
				case BuildingVO.BuildingCategory.Hatchery:
					SoundManager.i.PlaySound(SoundManager.i.sfx_select_hatchery);
					break;
				default:
					break;

			}       
			

			// Update hud
			BuildingArrows.Instance.Attach(selectedBlock.Building);

			DetectionDisplayerComponent detectionDisplayerComponent = selectedBlock.Building.gameObject.GetComponent<DetectionDisplayerComponent>();
			if (detectionDisplayerComponent != null)
			{
				detectionDisplayerComponent.Attach(selectedBlock.Building);
				detectionDisplayerComponent.SetDetectionRangeVisivility(true, .5f, Color.white);
			}
			
			// All reads through selectedBlock.Building happen before DetachBuilding, whose return
			// value becomes buildingObject.
			buildingLevel = selectedBlock.Building.StatsComponent.level;
			ShowBuildingMenu(selectedBlock);
			buildingObject = selectedBlock.DetachBuilding();
			ColorBuilding(false);
		}

		void MapGesturesClick(object sender, MapEventArgs e)
		{
			int newBlockX, newBlockY;
			// The tap is converted to world space, and the map model returns the main block within
			// the configured selection margin around the tapped block, with the chosen coordinates
			// in newBlockX and newBlockY.
			Block block = mapModel.GetMainBlockAtRange(Camera.main.ScreenToWorldPoint(e.ScreenPosition), e.Block.X,
			                                           e.Block.Y, Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.MapSelectionMargin, out newBlockX, out newBlockY);

			if(Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps.Count > 0)
			{
				// ActionManager decides whether the tap continues on to normal processing.
				DispatchInputToActionManager(block, newBlockX, newBlockY);
			}
			else
			{
				ProcessClick(block, newBlockX, newBlockY);
			}
		}

		private void DispatchInputToActionManager(Block block, int newBlockX, int newBlockY)
		{
			bool letPropagate = ActionManager.i.ReceiveTapInput(block);
			if(letPropagate)
			{
				ProcessClick(block, newBlockX, newBlockY);
			}
		}

		private void ProcessClick(Block block, int newBlockX, int newBlockY) 
		{
			// Edit mode - Select another building
			if (block != null && block.State == Block.BlockState.Activated && block.Building != null &&
			    block.Building.BuildingData.Category != BuildingVO.BuildingCategory.Residential)
			{
				// A storage building with pending resources is collected rather than selected, and
				// edit mode then ends.
				if (block.Building.GetComponent<StorageComponent>() != null  && block.Building.GetComponent<StorageComponent>().hasResourcesPending)
				{
					block.Building.GetComponent<StorageComponent>().CollectPendingResources();
				
					// Return to gameplay
					DungeonGame.FSM.SendEvent("OnEditModeExit");
				}
				else
				{
					// Reset position of the building
					UpdateBuilding(true);
					
					// If the new coordinates are the enter block, selectedBlockX and
					// selectedBlockY keep their old values, and SetCurrentBuilding reopens that
					// block.
					if (block != null && !mapModel.IsEnter(newBlockX, newBlockY))
					{
						// The block's ParentNode coordinates are used, not newBlockX and
						// newBlockY.
						selectedBlockX = block.ParentNode.Coords.X;
						selectedBlockY = block.ParentNode.Coords.Y;
					}
					SetCurrentBuilding();
				}
				
			}
			else
			{
				GamePlayState.onEnterSelectedBlock = block;
				
				// Return to gameplay
				DungeonGame.FSM.SendEvent("OnEditModeExit");
			}
		}
		
		private void UpdateBuilding(bool doSave)
		{
			Block block;
			// The check uses the edited building's size at the current cell. A buildable cell
			// takes the save path; otherwise the building goes back to selectedBlockX and
			// selectedBlockY with a negative sound.
			if(mapModel.IsBuildable(currentX, currentY, buildingObject.BuildingData.Size) == true)
			{
				if(doSave == true)
				{
					// The command is sent only when the position differs. For example, an origin
					// of (4,7) and a current cell of (4,7) just reattach the building without a
					// command.
					if(selectedBlockX != currentX || selectedBlockY != currentY)
					{
						SoundManager.i.PlaySound(SoundManager.i.sfx_building_drop);

						MoveBuildingCommand command = new MoveBuildingCommand(selectedBlockX, selectedBlockY, currentX, currentY, buildingObject.BuildingData.id);
						command.Completed += OnMoveBuildingCommandComplete;
						command.Execute();
					}
				}
				block = mapModel.GetBlock(currentX, currentY);
			}
			else
			{
				block = mapModel.GetBlock(selectedBlockX, selectedBlockY);
				SoundManager.i.PlaySound(SoundManager.i.sfx_button_negative);
			}
				
			// If the looked-up block is null, the attach and the HUD cleanup are both skipped.
			if(block != null)
			{
				block.AttachBuilding(buildingObject);

				// Update hud
				BuildingArrows.Instance.Detach();

				DetectionDisplayerComponent detectionDisplayerComponent = buildingObject.gameObject.GetComponent<DetectionDisplayerComponent>();
				if (detectionDisplayerComponent != null)
				{
					detectionDisplayerComponent.Detach(buildingObject);
					detectionDisplayerComponent.SetDetectionRangeVisivility(false, .5f, Color.white);
				}
				
				HideBuildingMenu(block);
			}
		}

		private void OnMoveBuildingCommandComplete(object sender, EventArgs e)
		{
			((MoveBuildingCommand)sender).Completed -= OnMoveBuildingCommandComplete;

			// The path graph is rebuilt when the move command completes, not when the building is
			// reattached.
			Singleton<DataManager>.Instance.Get<MapModel>().UpdatePathFindingGraph();
		}

		void HideBuildingMenu(Block block)
		{
			ColorBuilding(true);

			// Called after AttachBuilding and reads block.Building. Unlike ShowBuildingMenu, it
			// tolerates a missing BuildingMainComponent.
			BuildingMainComponent buildingMainComponent = block.Building.gameObject.GetComponent<BuildingMainComponent>();
			if (buildingMainComponent != null)
			{
				buildingMainComponent.UnSelect();
			}
		}
		
		void ShowBuildingMenu(Block block)
		{
			BuildingMainComponent buildingMainComponent = block.Building.gameObject.GetComponent<BuildingMainComponent>();
			buildingMainComponent.Select();
		}

		public override void OnExit()
		{
			base.OnExit();
			
			// Leaving the state commits the building's position through the same path a click
			// uses, with saving on.
			UpdateBuilding(true);
			
			DungeonGame.Instance.mapGestures.Clicked -= MapGesturesClick;
		}
	}
}
