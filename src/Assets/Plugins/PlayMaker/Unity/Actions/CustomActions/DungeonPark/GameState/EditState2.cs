/*
 * Edits the map's block layout. On enter, each block inside the map margin is marked path-editable
 * and highlighted: an activated block shows a minus when it is removable, a free block next to an
 * activated one becomes simulated and shows a plus, and the rest are hidden. A click activates a
 * simulated block or clears a removable one; both are kept only if every block stays linked to the
 * enter block. Each change is recorded in mapBlocks. OnExit clears the highlighting and sends the
 * recorded changes in one SetBlocksCommand.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Core;
using Zenrorel.Core;
using DG.Model;
using DG.VO;
using DG.Gameplay;
using DG.Input;
using PridaTor.AI.PathFinding;
using DG.DataStructures;
using DG.Commands.Net;
using DG.UI;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the edit game state 2.")]
	public class EditState2 : FsmStateAction
	{
		public tk2dUIItem confirmButton;
		
		MapModel mapModel;
		/// <summary>
		/// Maps coordinates to true for an added block and false for a removed one; LogBlock fills
		/// it and OnExit sends it.
		/// </summary>
		Dictionary<MapBlock,bool> mapBlocks;
		UserModel userModel;
		
		public EditState2()
		{
		}
		
		public override void OnEnter()
		{
			userModel = Singleton<DataManager>.Instance.Get<UserModel>();
			mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
			
			mapModel.OnEnterEditMode();
			
			mapBlocks = new Dictionary<MapBlock, bool>();
			
			// Update camera position to make the menu appear
			DungeonGame.Instance.mapGestures.HandleEvents = true;
			DungeonGame.HUDCamera.transform.position = Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;
			
			// Highlight area
			HighlightArea();
			
			// Register events
			DungeonGame.Instance.mapGestures.Clicked += MapGesturesClick;
			confirmButton.OnClick += OnConfirmClicked;
			
			confirmButton.gameObject.SetActive(true);


			// While any tutorial steps remain, the confirm button is disabled.
			if(Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps.Count > 0)
			{
				confirmButton.enabled = false;
			}
			else
			{
				confirmButton.enabled = true;
			}
			Finish();
		}
		
		private void OnConfirmClicked()
		{
			// Return to gameplay
			DungeonGame.FSM.SendEvent("OnEditModeExit");
		}
		
		private bool IsRemovable(Block block)
		{
			bool isRemovable = false;

			// Removal is tested by deactivating the block, checking that all remaining blocks
			// still link to the enter block, and then reactivating it. The enter block, a block
			// whose main block holds a building, and blocks that are not activated are never
			// removable.
			Block main = mapModel.GetMainBlock(block.Coords.X, block.Coords.Y);
			if (mapModel.IsEnter(block.Coords.X, block.Coords.Y) == false && main.Building == null && block.State == Block.BlockState.Activated)
			{
				block.Deactivate(true);
			
				if (mapModel.IsAllLinkedToEnter() == true)
				{
					isRemovable = true;
				}
				block.Activate();
			}
			return isRemovable;
		}
		
		private void HighlightArea()
		{
			INode[,] nodes = mapModel.Map.GetNodes();
			Block block;
			
			// y also starts at marginLeft. For example, with a width of 20, a height of 16 and a
			// margin of 2, x runs from 2 to 17 and y from 2 to 13.
			int marginLeft = mapModel.Map.margin;
			int marginRight = mapModel.Map.mapWidth - mapModel.Map.margin;
			int marginTop = mapModel.Map.mapHeight - mapModel.Map.margin;
			
			for (int x = marginLeft; x < marginRight; x++)
			{
				for (int y = marginLeft; y < marginTop; y++)
				{
					block = nodes[x, y] as Block;
					block.SetPathEditable(true);
					
					if (block.State == Block.BlockState.Activated)
					{
						// The removable test toggles each activated block briefly, so every
						// highlight pass changes blocks for a moment.
						block.ShowMinus(IsRemovable(block));
					}
					else if (block.Building == null && block.Rubble == null && HasNeightbours(x, y) == true)
					{
						block.Simulate(true);
						block.ShowPlus(true);
					}
					else
					{
						block.SetVisibility(false);
					}
				}
			}
		}
		
		private bool HasNeightbours(int x, int y)
		{	
			// Only the four direct neighbours count, and only when they exist and are activated;
			// diagonal blocks are ignored.
			return (mapModel.BlockExists(x, y - 1, 1, true) == true && mapModel.GetBlock(x, y - 1).State == Block.BlockState.Activated) ||
				   (mapModel.BlockExists(x + 1, y, 1, true) == true && mapModel.GetBlock(x + 1, y).State == Block.BlockState.Activated) ||
				   (mapModel.BlockExists(x, y + 1, 1, true) == true && mapModel.GetBlock(x, y + 1).State == Block.BlockState.Activated) ||
				   (mapModel.BlockExists(x - 1, y, 1, true) == true && mapModel.GetBlock(x - 1, y).State == Block.BlockState.Activated);
		}
		
		private void ClearHighlighting()
		{
			Block block;
			
			int marginLeft = mapModel.Map.margin;
			int marginRight = mapModel.Map.mapWidth - mapModel.Map.margin;
			int marginTop = mapModel.Map.mapHeight - mapModel.Map.margin;
			
			for (int x = marginLeft; x < marginRight; x++)
			{
				for (int y = marginLeft; y < marginTop; y++)
				{
					block = mapModel.GetBlock(x, y);
					
					// Simulated blocks left by the highlighting are deactivated again and
					// activated ones get their colour reset; every block has its path-edit flag
					// cleared.
					switch (block.State)
					{
						case Block.BlockState.Activated:
							block.ResetColor();
							break;
						case Block.BlockState.Simulated:
							block.Deactivate(false);
							break;
					}
					
					block.SetPathEditable(false);
					block.UpdatePathVisual();
				}
			}
		}
		
		private void MapGesturesClick(object sender, MapEventArgs e)
		{
			Block block = mapModel.GetBlock(e.Block.X, e.Block.Y);
			
			if(block != null)
			{
				switch(block.State)
				{
					case Block.BlockState.Simulated:
						
					// The tutorial is notified before the link check, even if the added block is
					// then reverted.
					if(userModel.TutorialSteps.Count > 0)
					{
						ActionManager.i.OnBlockAdded();
					}

					block.BounceUp();
					// Activation is tentative: if it leaves some block unlinked from the enter
					// block, the block is deactivated again.
					block.Activate();
					
					// Is all linked to enter
					if (mapModel.IsAllLinkedToEnter() == true)
					{
						SoundManager.i.PlaySound(SoundManager.i.sfx_block_add);
						LogBlock(true, block);
						mapModel.SetPath(block);

						// The highlighting is recomputed so the plus and minus marks match the new
						// layout.
						HighlightArea();
					}
					else
					{
						block.Deactivate(false);
					}
					break;
					case Block.BlockState.Activated:
						// During the tutorial, removing blocks is blocked.
						if(userModel.TutorialSteps.Count > 0)
						{
							return;
						}

					if (IsRemovable(block) == true)
					{
						SoundManager.i.PlaySound(SoundManager.i.sfx_block_remove);
						block.BounceDown();
						
						LogBlock(false, block);
						
						mapModel.ClearBlock(block);
						HighlightArea();
					}
					break;
				}
			}
		}

		private void LogBlock(bool added, Block block)
		{
			MapBlock coordMap = new MapBlock();
			coordMap.X = block.Coords.X;
			coordMap.Y = block.Coords.Y;
			mapBlocks.Add(coordMap,added);
		}
		
		public override void OnExit()
		{	
			confirmButton.gameObject.SetActive(false);
			
			GamePlayState.onEnterSelectedBlock = null;
			mapModel.OnExitEditMode();
			
			
			// Clear highlighting
			ClearHighlighting();
			
			// Unregister events
			DungeonGame.Instance.mapGestures.Clicked -= MapGesturesClick;
			confirmButton.OnClick -= OnConfirmClicked;
			
			// The command is sent even if no block changed, in which case the dictionary is empty.
			SetBlocksCommand command = new SetBlocksCommand(mapBlocks);
			command.Execute();
		}
	}
}
