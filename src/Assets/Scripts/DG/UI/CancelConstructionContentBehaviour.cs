/*
 * Popup content for cancelling a construction. Init copies the building's visual children into
 * buildingIconHolder as a scaled-down icon, rebuilds the sprites on the copied Assets subtree, and
 * moves this object's hierarchy onto PopupLayer. Confirming raises OnClick and then asks
 * PopupManager to close. Any close raised through PopupManager.Closed raises OnClose. OnDestroy
 * unhooks the Closed handler and clears both events.
 */
using DG.Core;
using DG.Gameplay;
using DG.Gameplay.Debris;
using DG.Model;
using DG.UI.Panels;
using DG.Utils;
using DG.VO;

using UnityEngine;

using System;
using DG.Gameplay.Items.Units;

namespace DG.UI
{
	public class CancelConstructionContentBehaviour : MonoBehaviour
	{
		public tk2dUIItem okButton;

		public Transform buildingIconHolder;

		private UnitModel unitModel;
		private WorkerBehaviour collectingWorker;
		private WorkerBehaviour buildingWorker;
		
		public event Action OnClick;

		public event Action OnClose;

		void Start ()
		{
			PopupManager.Instance.Closed += OnCloseClicked;

			okButton.OnClick += OnClicked;
		}

		public void Init (BuildingBehaviour building)
		{
			SetBuildingSprite (building);
			// Runs after the copying so the new objects are relayered too, provided
			// buildingIconHolder sits under this transform.
			DG.Utils.Utils.ChangeLayersRecursively (this.transform, "PopupLayer");
		}
		
		private void OnClicked ()
		{
			if (OnClick != null)
            {
				OnClick ();
            }
			PopupManager.Instance.CloseButtonClicked ();
		}

		private void OnCloseClicked (object sender, EventArgs e)
		{
			if (OnClose != null)
            {
				OnClose ();
            }
		}

		void OnDestroy ()
		{
			PopupManager.Instance.Closed -= OnCloseClicked;
			OnClick = null;
			OnClose = null;
		}
		
		/// <summary>
		/// Works depth-first. Each tk2dSprite found is destroyed and replaced by a new one that
		/// takes over the old collection, sprite id, colour, flips, scale and sorting order; then
		/// every child is visited the same way.
		/// </summary>
		private void RebuildAllSprite (Transform transform)
		{
			tk2dSprite sprite = transform.GetComponent<tk2dSprite>();

			if (sprite != null)
			{
				int spriteId = sprite.spriteId;
				tk2dSpriteCollectionData collection = sprite.Collection;
				Color color = sprite.color;
				bool flipX = sprite.FlipX;
				bool flipY = sprite.FlipY;
				Vector3 scale =  sprite.scale;
				int sorting =  sprite.SortingOrder;
				GameObject.Destroy(sprite);

				tk2dSprite sprite2 = transform.gameObject.AddComponent<tk2dSprite>();
				sprite2.SetSprite(collection, spriteId);
				sprite2.color = color;
				sprite2.FlipX = flipX;
				sprite2.FlipY = flipY;
				sprite2.scale = scale;
				sprite2.SortingOrder = sorting;
			}

			// The child count is read once before recursing; the loop swaps components but never
			// adds or removes children, so the count stays valid.
			int childCount = transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				RebuildAllSprite(transform.GetChild(i));
			}
		}

		private void SetBuildingSprite (BuildingBehaviour building)
		{
			BuildingVO buildingVo = building.BuildingData;

			// Find returns null when there is no Assets child, and the next line then throws, so
			// every building passed in needs one.
			Transform goAssetsTransform = building.gameObject.transform.Find ("Assets");
			GameObject goAssetsInstance = Instantiate (goAssetsTransform.gameObject);
			goAssetsInstance.transform.parent = buildingIconHolder;
			goAssetsInstance.transform.localPosition = new Vector3 (0f, 0f, 0f);
			// Pits use 0.21 instead of 0.4.
			goAssetsInstance.transform.localScale = new Vector3 (0.4f, 0.4f, 1f);
			if (buildingVo.Category == GroundHelper.BuildingCategory.Pit)
			{
				goAssetsInstance.transform.localScale = new Vector3 (0.21f, 0.21f, 1f);
			}
			
			Transform goUpgradeTransform = building.gameObject.transform.Find ("Upgrades");
			if (goUpgradeTransform != null)
			{
				Vector3 lp = goUpgradeTransform.localPosition;
				GameObject goUpgradeInstance = Instantiate (goUpgradeTransform.gameObject);
				// Parented to the Assets copy at scale 1, so it inherits that copy's 0.4 or 0.21.
				goUpgradeInstance.transform.parent = goAssetsInstance.transform;
				goUpgradeInstance.transform.localPosition = new Vector3 (0f, 0f, 0f);
				goUpgradeInstance.transform.localScale = new Vector3 (1f, 1f, 1f);
			}

			Transform goConstructionTransform = building.gameObject.transform.Find ("ConstructionOverlay");
			if (goConstructionTransform != null)
			{
				Vector3 lp = goConstructionTransform.localPosition;
				GameObject goConstructionInstance = Instantiate (goConstructionTransform.gameObject);
				goConstructionInstance.transform.parent = goAssetsInstance.transform;
				// A z of -1 puts the overlay in front of the building art. For pits, its own 0.21
				// multiplies with the Assets copy's 0.21, about 0.044 overall.
				goConstructionInstance.transform.localPosition = new Vector3 (0f, 0f, -1f);
				goConstructionInstance.transform.localScale = new Vector3 (1f, 1f, 1f);
				if (buildingVo.Category == GroundHelper.BuildingCategory.Pit)
				{
					goConstructionInstance.transform.localScale = new Vector3 (0.21f, 0.21f, 1f);
				}
			}
			
			Transform subBuildingTransform = building.gameObject.transform.Find ("HouseItems");
			if (subBuildingTransform != null)
			{
				GameObject subBuildingInstance = Instantiate (subBuildingTransform.gameObject);
				// HouseItems is placed directly under buildingIconHolder, not under the Assets
				// copy, so RebuildAllSprite does not reach it.
				subBuildingInstance.transform.parent = buildingIconHolder;
				subBuildingInstance.transform.localPosition = new Vector3 (0f, 0f, 0f);
				subBuildingInstance.transform.localScale = new Vector3 (0.4f, 0.4f, 1f);
			}

			RebuildAllSprite(goAssetsInstance.transform);
		}
	}
}
