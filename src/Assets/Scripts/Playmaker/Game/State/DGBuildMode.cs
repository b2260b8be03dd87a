/*
 * Abstract PlayMaker state for moving a building by dragging it across the map grid. OnEnter lets
 * the subclass pick the building through SetCurrentBuilding and then listens to map touches. A
 * touch that starts inside the building's square footprint begins a drag, each move shifts the
 * building by a validated delta, and the end of the touch gives camera panning back. OnExit
 * restores the building's colour and removes the touch handlers.
 */
using UnityEngine;
using HutongGames.PlayMaker;

using Zenrorel.Core;
using DG.Model;
using DG.VO;
using DG.Gameplay;
using DG.Core;
using DG.Data;
using DG.Input;
using DG.UI;

using DG.Commands;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the edit game state.")]
	public abstract class BaseBuildState : FsmStateAction {
		//Game
		protected int currentX;
		protected int currentY;
		protected int startX;
		protected int startY;
		protected bool moveBuilding;
		protected BuildingBehaviour buildingObject;
		protected int buildingLevel;
		protected bool buildingMoved;

		protected BaseBuildState() {
			 
		}
            
		public override void OnEnter()
		{
			buildingMoved = false;

			DungeonGame.Instance.mapGestures.HandleEvents = true;

			DungeonGame.HUDCamera.transform.position = Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;

			// SetCurrentBuilding must set buildingObject and the current coordinates before any
			// touch arrives, since every touch handler reads them.
			SetCurrentBuilding();

            DungeonGame.Instance.mapGestures.TouchBegan += MapGesturesTouchBegan;
			DungeonGame.Instance.mapGestures.TouchMoved += MapGesturesTouchMoved;
			DungeonGame.Instance.mapGestures.TouchEnded += MapGesturesTouchEnded;
		}

		private void MapGesturesTouchBegan(object sender, MapEventArgs e)
		{
				// Hit test against a Size by Size square: with currentX 10 and Size 3, the
				// building covers X 10 to 12.
				if (currentX <= e.Block.X && e.Block.X <= currentX + buildingObject.BuildingData.Size - 1 && currentY <= e.Block.Y && e.Block.Y <= currentY + buildingObject.BuildingData.Size - 1) {
					moveBuilding = true;
					DungeonGame.Instance.mapGestures.MoveCamera = false;
					startX = e.Block.X;
					startY = e.Block.Y;
				}
		}

		private void MapGesturesTouchMoved(object sender, MapEventArgs e)
		{
			if(moveBuilding)
			{
                // The ground indicator reflects whether the position before this move step is
                // buildable.
                DG.Gameplay.BuildingArrows.Instance.UpdateGround(Singleton<DataManager>.Instance.Get<MapModel>().IsBuildable (currentX, currentY, buildingObject.BuildingData.Size), true);
                buildingMoved = true;
				int deltaX = e.Block.X - startX;
				int deltaY = e.Block.Y - startY;
				if(startX != e.Block.X || startY != e.Block.Y)
				{
					// The anchor moves with the building only on success. When the target is not
					// movable, startX/startY stay put and the next delta is measured from the old
					// anchor.
					if (MoveBuilding(deltaX,deltaY)) {
                        SoundManager.i.PlaySound(SoundManager.i.sfx_building_move);
						currentX += deltaX;
						currentY += deltaY;
						startX += deltaX;
						startY += deltaY;
					}
				}
			}
		}

		private void MapGesturesTouchEnded(object sender, MapEventArgs e)
		{
			if(moveBuilding)
			{
				DG.Gameplay.BuildingArrows.Instance.UpdateGround (Singleton<DataManager>.Instance.Get<MapModel>().IsBuildable (currentX, currentY, buildingObject.BuildingData.Size), false);
				DungeonGame.Instance.mapGestures.MoveCamera = true;
				moveBuilding = false;
			}
		}

		/// <summary>
		/// Returns false for a zero delta or a footprint IsBlockMovable rejects. Otherwise it moves
		/// the object and refreshes sorting, leaving the coordinate fields to the caller.
		/// </summary>
		private bool MoveBuilding(int deltaX, int deltaY)
		{
			if (deltaX != 0 || deltaY != 0) 
			{
				if(Singleton<DataManager>.Instance.Get<MapModel>().IsBlockMovable (currentX + deltaX, currentY + deltaY, buildingObject.BuildingData.Size))
				{
					buildingObject.transform.position = Singleton<DataManager>.Instance.Get<MapModel>().GetBlockPosition (currentX + deltaX, currentY + deltaY, buildingObject.BuildingData.Size);
					buildingObject.UpdateLayerSorting();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tints sprites MainSprite0 to MainSprite2 under the Assets child: gray while editing,
		/// white when doStop is true. Missing children are skipped.
		/// </summary>
		protected void ColorBuilding(bool doStop) 
		{
			if (buildingObject != null) 
			{
				Transform assets = buildingObject.gameObject.transform.Find ("Assets");
				for (int j = 0; j < 3; j++) {
					if (assets != null) {
						Transform mainSprite = assets.Find ("MainSprite" + j);
						if (mainSprite != null) {
							tk2dSprite sprite = mainSprite.GetComponent<tk2dSprite> ();
                            if (doStop) 
							{
								AssetsColoration.Colortk2dSprite (sprite, Color.white, false );
							} 
							else 
							{
								AssetsColoration.Colortk2dSprite (sprite, Color.gray, true);
							}
                        }
					}
				}
			}
		}

		public override void OnExit()
		{
            ColorBuilding (true);
			DungeonGame.Instance.mapGestures.TouchBegan -= MapGesturesTouchBegan;
			DungeonGame.Instance.mapGestures.TouchMoved -= MapGesturesTouchMoved;
			DungeonGame.Instance.mapGestures.TouchEnded -= MapGesturesTouchEnded;
        }
		
		protected abstract void SetCurrentBuilding();
	}
}
