/*
 * Fills a building info popup from a BuildingBehaviour and a level. It sets the description,
 * health and a clone of the building's visuals. It hides every optional stat box, then turns on
 * only those for the building's category. Finally it moves the whole hierarchy to "PopupLayer", so
 * the cloned visuals end up on that layer too.
 */
using UnityEngine;
using Zenrorel.Core;
using System.Collections;
using System.Collections.Generic;

using DG.Core;
using DG.Gameplay;
using DG.Utils;
using DG.VO;
using DG.UI.Panels.Components;
using DG.Model;

namespace DG.UI.Panels
{
    public class BuildingInfoPanelBehaviour : DGBehaviour
    {
        public tk2dTextMesh description;
        public tk2dTextMesh hp;
        public tk2dTextMesh capacityInfoLabel;
        public tk2dSprite capacitySprite;
        public tk2dTextMesh ratInfoLabel;
        public tk2dSprite ratSprite;
        public tk2dTextMesh rngInfoLabel;
        public tk2dSprite rngSprite;
        public tk2dTextMesh atkInfoLabel;
        public tk2dSprite atkSprite;
        public tk2dTextMesh protectLabel;
        public GameObject protectIcon;

        public Transform buildingIconHolder;

        public tk2dUIScrollableArea scrollableArea;

        public GameObject bastionBox;
        public GameObject bastionBoxContent;
        public UnitInfoIconBehaviour unitIcon;

        public GameObject towerBox;
        public tk2dTextMesh towerBoxLabel;

        public GameObject workshopBox;
        public tk2dTextMesh workersCapacityInfoLabel;

        public void setData(BuildingBehaviour building, int level, int spriteId)
        {
            BuildingVO vo = building.BuildingData;
            description.text = vo.LocalizedDescription() + "\n\n" + vo.LocalizedStory();
            // The text is committed before measuring, so the scroll length reflects the new
            // description.
            description.maxChars = description.text.Length;
            description.Commit();

            scrollableArea.ContentLength = scrollableArea.MeasureContentLength();

            // Health
            hp.text = vo.Levels[level].Health.FormatPrice();

            SetBuildingSprite(vo, spriteId, building);

            // All optional boxes and icons start hidden; each category branch re-enables its own.
            bastionBox.SetActive(false);
            workshopBox.SetActive(false);
            towerBox.SetActive(false);
            capacitySprite.gameObject.SetActive(false);
            rngSprite.gameObject.SetActive(false);
            ratSprite.gameObject.SetActive(false);
            atkSprite.gameObject.SetActive(false);
            protectIcon.SetActive(false);

            if (vo.Category == BuildingCategory.Tower)
            {
                towerBox.SetActive(true);

                rngSprite.gameObject.SetActive(true);
                ratSprite.gameObject.SetActive(true);
                atkSprite.gameObject.SetActive(true);

                // Ranges are shown one higher than stored: BlindRange 0 and DetectionRange 4
                // display as "1 - 5".
                rngInfoLabel.text = vo.Levels[level].BlindRange + 1 + " - " + (vo.Levels[level].DetectionRange + 1);
                ratInfoLabel.text = vo.Levels[level].Rate.ToString();
                atkInfoLabel.text = vo.Levels[level].Damage.ToString();
                towerBoxLabel.text = vo.LocalizedCombatInfo(); 
            }
            else if (vo.Category == BuildingCategory.Bastion)
            {
                capacityInfoLabel.text = vo.Levels[level].Capacity.ToPrice();
                capacitySprite.gameObject.SetActive(true);

                ShowUnitsInBastion(building);
            }
            else if (vo.Category == BuildingCategory.Storage)
            {
                capacityInfoLabel.text = vo.Levels[level].Capacity.ToPrice();
                capacitySprite.gameObject.SetActive(true);
                // The icon comes from the resource icon table indexed by the storage's ResourceId.
                capacitySprite.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[vo.ResourceId].spriteId);
            }
            else if (vo.Category == BuildingCategory.Workshop)
            {
                workshopBox.SetActive(true);

                var units = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
                foreach (var unit in units)
                {
                    UnitVO unitVo = (UnitVO)unit.Value;
                    if (unitVo.Category == (int)UnitCategory.Worker)
                    {
                        // Uses the first worker unit found. At level 1 or below it shows 100%.
                        // Otherwise, with level-1 capacity 10 and capacity 15 at the workshop's
                        // level, (1 + 5/10) * 100 = 150, shown as "150%".
                        float percentageOffsetWorkerCapacity = 100;
                        if (level > 1)
                        {
                            float capUnit = unitVo.Levels[1].Capacity;
                            float capWorkshop = unitVo.Levels[level].Capacity;

                            percentageOffsetWorkerCapacity = (1 + ((capWorkshop - capUnit) / capUnit)) * 100;
                            percentageOffsetWorkerCapacity = Mathf.Floor(percentageOffsetWorkerCapacity);
                        }

                        workersCapacityInfoLabel.text = percentageOffsetWorkerCapacity + "%";
                        break;
                    }
                }
            }
            else if (vo.Category == BuildingCategory.AntiMagic)
            {
                // Protection is a fraction: 0.25 displays as "25 %".
                protectLabel.text = vo.Levels[level].Protection * 100 + " %";
                protectIcon.SetActive(true);
            }
            else if (vo.Category == BuildingCategory.Stable)
            {
                capacityInfoLabel.text = vo.Levels[level].Capacity.ToString();
                capacitySprite.gameObject.SetActive(true);
            }
            else
            {
                capacitySprite.gameObject.SetActive(false);
            }

            Utils.Utils.ChangeLayersRecursively(this.transform, "PopupLayer");
        }
		
		/// <summary>
		/// Clones the building's "Assets" child into the icon holder at 0.8 scale, or 0.42 for the
		/// main house. For walls, the holder itself moves down 25 on each call.
		/// </summary>
		void SetBuildingSprite(BuildingVO vo, int spriteId, BuildingBehaviour building)
		{

            Transform assetsTransform = building.gameObject.transform.Find("Assets");
            GameObject prefab = Instantiate(assetsTransform.gameObject);
            prefab.transform.parent = buildingIconHolder;
			prefab.transform.localPosition = new Vector3(0, 0, 0);
			prefab.transform.localScale = new Vector3(0.8f,0.8f,1);
            if (vo.Category == BuildingCategory.Wall)
            {
                buildingIconHolder.localPosition += new Vector3(0, -25, 0);
            }

            if (vo.Category == BuildingCategory.MainHouse)
            {
                prefab.transform.localScale = new Vector3(0.42f, 0.42f, 1);
            }

		   	// The "Upgrades" and "HouseItems" children are cloned only when present; house items
		   	// keep 0.8 scale even for the main house.
		   	Transform upgradesTransform = building.gameObject.transform.Find("Upgrades");
		   	if (upgradesTransform != null)
		   	{
                GameObject upgradedPrefab = Instantiate(upgradesTransform.gameObject);
                upgradedPrefab.transform.parent = buildingIconHolder.transform;
                upgradedPrefab.transform.localPosition = new Vector3(0, 0, 0);
                upgradedPrefab.transform.localScale = new Vector3(0.8f, 0.8f, 1);
				if (vo.Category == BuildingCategory.MainHouse)
				{
					upgradedPrefab.transform.localScale = new Vector3(0.42f, 0.42f, 1);
				}
		   	}

            Transform houseItemsTransform = building.gameObject.transform.Find("HouseItems");
            if (houseItemsTransform != null)
            {
                GameObject generalHouseItems = Instantiate(houseItemsTransform.gameObject);
                generalHouseItems.transform.parent = buildingIconHolder;
                generalHouseItems.transform.localPosition = new Vector3(0, 0, 0);
                generalHouseItems.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
		}
		
		/// <summary>
		/// Adds one icon per unit type from ComputeOriginalUnitsSize, 100 apart from x=80, so the
		/// third is at x=280, labelled "x" plus the count.
		/// </summary>
		void ShowUnitsInBastion(BuildingBehaviour building)
		{
			bastionBox.SetActive(true);
			
			int index = 0;
			IDictionary<UnitVO, int> data = building.gameObject.GetComponent<TrainComponent>().ComputeOriginalUnitsSize();
			foreach (var unitElem in data)
			{
                GameObject instance = Instantiate(unitIcon.gameObject);
                instance.transform.parent = bastionBoxContent.transform;
                instance.transform.localPosition = new Vector3(80 + index * 100, 80, -15);
                instance.GetComponent<UnitInfoIconBehaviour>().unitIcon.SetSprite(unitElem.Key.IconName);
                instance.GetComponent<UnitInfoIconBehaviour>().countLabel.text = "x" + unitElem.Value;
				index++;
			}
		}
    }
}
