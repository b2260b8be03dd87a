/*
 * Builds the popup that previews a building's next upgrade. setData reads the building's level
 * data, fills the health, time and price labels, clones the building's visuals as an icon, and
 * then shows only the stat section that fits the building's category. Bastion and main-house
 * upgrades also list what the next level unlocks, by instantiating icon prefabs into one shared
 * content holder. The upgrade is then gated by stronghold level and storage limits; only when the
 * stronghold level is high enough is the button wired to OnUpgradeClicked, which logs analytics,
 * notifies the tutorial and raises OnUpgrade.
 */
using System;
using DG.Commands;
using DG.Commands.Net;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Stats;
using DG.UI.Panels.Components;
using DG.Utils;
using DG.VO;
using GameSparks.Core;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Zenrorel.Core;
using tk2dRuntime.TileMap;
using TouchScript.Gestures;
using UnityEngine;
using Mathf = UnityEngine.Mathf;
using Utils = DG.Utils.Utils;

namespace DG.UI.Panels
{
    public class BuildingUpgradePanelBehaviour : DGBehaviour
    {
        public tk2dTextMesh hp;
        public tk2dTextMesh hpBonus;
        public tk2dTextMesh upgradeTimeLabel;
        public Transform buildingIconHolder;
        public tk2dUIItem upgradeButton;
        public tk2dSprite priceIcon;
        public tk2dTextMesh priceLabel;

        /// <summary>
        /// Raised at the end of OnUpgradeClicked; OnDestroy sets it to null so listeners do not
        /// outlive the panel.
        /// </summary>
        public event Action OnUpgrade;
        
        public tk2dTextMesh capacityInfoLabel, capacityBonusLabel;
        public tk2dSprite capacitySprite;
        public tk2dTextMesh ratInfoLabel;
        public tk2dSprite ratSprite;
        public tk2dTextMesh rngInfoLabel;
        public tk2dSprite rngSprite;
        public tk2dTextMesh atkInfoLabel;
        public tk2dSprite atkSprite;
        public tk2dTextMesh atkBonusLabel, ratBonusLabel, rngBonusLabel;
        public tk2dTextMesh protectLabel;
        public GameObject protectIcon;
        public tk2dTextMesh protectBonusLabel;
        public GameObject unlockBox;
        public GameObject unlockBoxContent;
        public UnitInfoIconBehaviour unitIcon;
        public BuildingInfoIconBehaviour buildingIcon;
        public GameObject workshopBox;
        public tk2dTextMesh workersCapacityInfoLabel;
        public tk2dTextMesh workersCapacityBonusLabel;
        public GameObject towerBox;
        public tk2dTextMesh towerBoxLabel;
        public GameObject upgradeBox;
        public tk2dTextMesh upgradeNotPossibleLabel;
        public tk2dTextMesh StorageUpgradeLabel;

        public GameObject timerIcon;

        /// <summary>
        /// Level data of the building being previewed; setData sets it and OnUpgradeClicked reads
        /// it again.
        /// </summary>
        private BuildingVO vo;
        /// <summary>
        /// The level being upgraded to, always one more than the level passed to setData.
        /// </summary>
        private int toLevel;
        private MapModel mapModel;

        /// <summary>
        /// Caches the map model that setData uses to find the stronghold and storages, so setData
        /// must not run before Awake.
        /// </summary>
        private void Awake()
        {
            mapModel = DataManager.Instance.Get<MapModel>();
        }

        private void OnUpgradeClicked()
        {
            // Levels[toLevel - 1] is the same entry as Levels[level] in setData, so the reported
            // time and cost match what the panel displayed.
            AnalyticsManager.i.LogBuildingLevelUp(vo.Prefab, toLevel.ToString(), vo.Levels[toLevel - 1].ConstructionTime.ToString(), vo.Levels[toLevel - 1].Cost, AnalyticsManagerEvents.CITY_Attempt_LevelUp_Building);

            // The action manager is notified only while the user still has tutorial steps, and
            // this happens before OnUpgrade listeners run.
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
            {
                ActionManager.i.BuildingUpgrade();
            }

            if (OnUpgrade != null) OnUpgrade();
        }

        private void OnDestroy()
        {
            upgradeButton.OnClick -= OnUpgradeClicked;
            OnUpgrade = null;
        }

        /// <summary>
        /// Fills the panel for upgrading from level to level + 1, so vo.Levels needs entries at
        /// both indices; every bonus label is the next entry minus the current one. Each call
        /// instantiates new icons rather than replacing earlier ones.
        /// </summary>
        public void setData(BuildingBehaviour building, int level, int spriteId)
        {
            //Remove speed button for maintenance
            if (DataManager.Instance.Get<ServerModel>().IsCycle)
            {
                timerIcon.SetActive(false);
            }

            toLevel = level + 1;
            vo = building.BuildingData;
            hp.text = vo.Levels[level].Health.FormatPrice();
            // For example, health of 1200 rising to 1500 shows "+ " followed by 300 formatted by
            // FormatPrice.
            hpBonus.text = "+ " + (vo.Levels[level + 1].Health - vo.Levels[level].Health).FormatPrice();

            // ConstructionTime is read as seconds, so 3900 becomes a span of 1 h 5 min before
            // FormatTimeSpan formats it.
            var time = new TimeSpan(0, 0, vo.Levels[level].ConstructionTime);
            upgradeTimeLabel.text = time.FormatTimeSpan();

            // Shows the first positive cost among indices 1 to 3 together with that resource's
            // icon; index 0 is never checked. If none is positive, the label stays "0" and the
            // icon keeps its previous sprite.
            priceLabel.text = "0";
            for (int i = 1; i < 4; i++)
            {
                if (vo.Levels[level].Cost[i] > 0)
                {
                    priceLabel.text = vo.Levels[level].Cost[i].FormatPrice();
                    priceIcon.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[i].spriteId);
                    break;
                }
            }

            SetBuildingSprite(vo, spriteId, building);

            // Hides every optional section so that the category branches below turn on only what
            // applies; the unlock helpers reactivate unlockBox themselves.
            unlockBox.SetActive(false);
            workshopBox.SetActive(false);
            capacitySprite.gameObject.SetActive(false);
            capacityBonusLabel.gameObject.SetActive(false);
            capacityInfoLabel.gameObject.SetActive(false);
            towerBox.SetActive(false);
            rngSprite.gameObject.SetActive(false);
            ratSprite.gameObject.SetActive(false);
            atkSprite.gameObject.SetActive(false);
            protectIcon.SetActive(false);

            //Check Upgrades (Tower)
            if (vo.Category == BuildingCategory.Tower)
            {
                towerBox.SetActive(true);
                rngSprite.gameObject.SetActive(true);
                ratSprite.gameObject.SetActive(true);
                atkSprite.gameObject.SetActive(true);

                // Range shows as blind range + 1 to detection range + 1, so values of 0 and 4 give
                // "1 - 5"; the bonus below compares only detection range.
                rngInfoLabel.text = (vo.Levels[level].BlindRange + 1) + " - " + (vo.Levels[level].DetectionRange + 1);
                ratInfoLabel.text = vo.Levels[level].Rate.ToString();
                atkInfoLabel.text = vo.Levels[level].Damage.ToString();

                rngBonusLabel.text = "+ " + (vo.Levels[level + 1].DetectionRange - vo.Levels[level].DetectionRange);
                ratBonusLabel.text = "+ " + (vo.Levels[level + 1].Rate - vo.Levels[level].Rate);
                atkBonusLabel.text = "+ " + (vo.Levels[level + 1].Damage - vo.Levels[level].Damage);
                towerBoxLabel.text = vo.LocalizedCombatInfo();
            }

            // Capacity Building Sprite
            if (vo.Category == BuildingCategory.Bastion)
            {
                // Bastions show capacity growth and also list the troops unlocked at level + 1.
                capacitySprite.gameObject.SetActive(true);
                capacityBonusLabel.gameObject.SetActive(true);
                capacityInfoLabel.gameObject.SetActive(true);

                capacityInfoLabel.text = vo.Levels[level].Capacity.FormatPrice();
                capacityBonusLabel.text = "+ " + (vo.Levels[level + 1].Capacity - vo.Levels[level].Capacity).FormatPrice();
                ShowUnitsUnlockContent(level);
            }
            else if (vo.Category == BuildingCategory.HoardingPlace)
            {
                capacitySprite.gameObject.SetActive(true);
                capacityBonusLabel.gameObject.SetActive(true);
                capacityInfoLabel.gameObject.SetActive(true);

                capacityInfoLabel.text = vo.Levels[level].Capacity.FormatPrice();
                capacityBonusLabel.text = "+ " + (vo.Levels[level + 1].Capacity - vo.Levels[level].Capacity).FormatPrice();

                // The capacity icon is replaced by the icon of this building's resource, looked up
                // by ResourceId.
                capacitySprite.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[vo.ResourceId].spriteId);
            }
            else if (vo.Category == BuildingCategory.MainHouse)
            {
                // The main house lists the buildings and rubble tied to stronghold level + 1.
                ShowBuildingUnlockedContent(level);
            }
            else if (vo.Category == BuildingCategory.AntiMagic)
            {
                // Protection is a fraction shown as a percent, so 0.15 gives "15 %"; the bonus
                // difference is rounded, so 0.2 against 0.15 shows "+ 5".
                protectLabel.text = (vo.Levels[level].Protection * 100).ToString() + " %";
                protectBonusLabel.text = "+ " + Math.Round((vo.Levels[level + 1].Protection - vo.Levels[level].Protection) * 100);
                protectIcon.SetActive(true);
            }
            else if (vo.Category == BuildingCategory.Workshop)
            {
                workshopBox.SetActive(true);

                // Uses the first worker-category unit found and indexes that unit's Levels by the
                // workshop level, so its array must reach level + 1.
                var units = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
                foreach (var kvp in units)
                {
                    var unitVO = (UnitVO)kvp.Value;
                    if (unitVO.Category == (int)UnitCategory.Worker)
                    {
                        float workerCapacityBoost = 100;
                        float workerToNextLvlCapacityBoost = 0;
                        float workersLevel1Capacity = unitVO.Levels[1].Capacity;
                        float workersCurrentLevelCapacity = unitVO.Levels[level].Capacity;
                        float workersNextLevelCapacity = unitVO.Levels[level + 1].Capacity;
                        // The boost is current capacity as a floored percent of level-1 capacity
                        // and stays at 100 for level 1 or below. With capacities of 10 at level 1,
                        // 15 now and 18 next, the labels read "150%" and "+ 30%", since (18 - 15)
                        // / 10 * 100 = 30.
                        if (level > 1)
                        {
                            workerCapacityBoost = (1 + (workersCurrentLevelCapacity - workersLevel1Capacity) / workersLevel1Capacity) * 100;
                            workerCapacityBoost = Mathf.Floor(workerCapacityBoost);
                        }
                        workerToNextLvlCapacityBoost = ((workersNextLevelCapacity - workersCurrentLevelCapacity) / workersLevel1Capacity) * 100;
                        workerToNextLvlCapacityBoost = Mathf.Floor(workerToNextLvlCapacityBoost);

                        workersCapacityInfoLabel.text = workerCapacityBoost + "%";
                        workersCapacityBonusLabel.text = "+ " + workerToNextLvlCapacityBoost + "%";
                        break;
                    }
                }
            }
            else if(vo.Category == BuildingCategory.Stable)
            {
                capacitySprite.gameObject.SetActive(true);
                capacityBonusLabel.gameObject.SetActive(true);
                capacityInfoLabel.gameObject.SetActive(true);

                // Stable capacity uses plain ToString instead of FormatPrice.
                capacityInfoLabel.text = vo.Levels[level].Capacity.ToString();
                capacityBonusLabel.text = "+ " + (vo.Levels[level+1].Capacity - vo.Levels[level].Capacity);
            }

            // Takes the first stronghold entry, so that category list needs at least one entry. If
            // that entry holds no building, the whole gating block is skipped and the button gets
            // no handler and no tween.
            var stronghold = mapModel.BuildingsByCategory[BuildingCategory.Stronghold][0].Building;
            if (stronghold != null)
            {
                // Indexes Levels by the building's live level from its stats component, not by the
                // level argument; that entry's requiredStrongholdLevel decides the gate.
                var nextLevel = vo.Levels[building.StatsComponent.level];
                if (stronghold.StatsComponent.level >= nextLevel.requiredStrongholdLevel)
                {
                    // For each resource from 1 to 3 whose cost is above the user's maximum, this
                    // finds a built storage (level above 0) for that resource, names it in a
                    // message and hides the upgrade button. The break leaves only the storage
                    // loop, so a later resource can overwrite the message.
                    for (int i = 1; i < 4; i++)
                    {
                        if (DataManager.Instance.Get<UserModel>().GetMaxResource((Resource) i) < vo.Levels[level].Cost[i])
                        {
                            var storages = mapModel.BuildingsByCategory[BuildingCategory.Storage];
                            foreach (var storage in storages)
                            {
                                if (storage.Building != null)
                                {
                                    if ((int) storage.Building.StatsComponent.resourceId == i &&
                                        storage.Building.StatsComponent.level > 0)
                                    {
                                        var message = string.Format(Language.Get("WF_ALERT_NEGATIVE_2"),
                                            storage.Building.BuildingData.LocalizedName());
                                        StorageUpgradeLabel.text = message;
                                        // maxChars is raised to the message length so tk2dTextMesh
                                        // can show the whole formatted text.
                                        StorageUpgradeLabel.maxChars = message.Length;
                                        StorageUpgradeLabel.gameObject.SetActive(true);
                                        upgradeButton.gameObject.SetActive(false);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The handler is added even when the storage check has hidden the button.
                    upgradeButton.OnClick += OnUpgradeClicked;
                    // Pulses the color of the ButtonGraphic child toward dark gray and back over
                    // 0.7 s, looping forever; the button must have a child named ButtonGraphic
                    // that carries a tk2dSlicedSprite.
                    var parms = new TweenParms();
                    parms.Prop("color", new Color(0.2f, 0.2f, 0.2f));
                    parms.Loops(-1, LoopType.Yoyo);
                    HOTween.To(upgradeButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>(), 0.7f, parms);
                }
                else
                {
                    // When the stronghold level is too low, the message names the stronghold and
                    // the required level, and the whole upgrade box is hidden.
                    var message = string.Format(Language.Get("WF_ALERT_NEGATIVE_3"), stronghold.BuildingData.LocalizedName(),
                        nextLevel.requiredStrongholdLevel);
                    upgradeNotPossibleLabel.text = message;
                    upgradeNotPossibleLabel.maxChars = upgradeNotPossibleLabel.text.Length;
                    upgradeNotPossibleLabel.gameObject.SetActive(true);
                    upgradeBox.SetActive(false);
                }
            }

            // Runs last so that the cloned building visuals and the unlock icons created above are
            // also moved onto PopupLayer.
            Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
        }

        /// <summary>
        /// Adds one icon for each building whose ConstructionForStrongholdLevel value at level + 1
        /// is at least 1 and greater than its value at level, then one for each rubble whose
        /// StrongholdLevel is level + 1. Icons sit 100 units apart starting at x = 80, and nr
        /// counts both kinds.
        /// </summary>
        private void ShowBuildingUnlockedContent(int level)
        {
            unlockBox.SetActive(true);
            int nr = 0;

            // Normal Buildings
            var buildings = DataManager.Instance.Get<GameModel>().Get<BuildingVO>();
            foreach (var kvp in buildings)
            {
                var buildingVO = (BuildingVO)kvp.Value;

                // The Length check keeps level + 1 inside the array, and buildings without the
                // array are skipped.
                if (buildingVO.ConstructionForStrongholdLevel != null && buildingVO.ConstructionForStrongholdLevel.Length > level + 1 && 
                    buildingVO.ConstructionForStrongholdLevel[level + 1] >= 1 && buildingVO.ConstructionForStrongholdLevel[level + 1] > buildingVO.ConstructionForStrongholdLevel[level])
                {
                    var gameObject = Instantiate(buildingIcon.gameObject);
                    gameObject.transform.parent = unlockBoxContent.transform;
                    gameObject.transform.localPosition = new Vector3(80 + (nr * 100), 80, -15);

                    nr++;

                    if (buildingVO.IconSprites != null)
                    {
                        // Each icon sprite gets its own child with z = -i, which gives the layers
                        // a fixed depth order; the children take this panel's layer.
                        for (int z = buildingVO.IconSprites.Length, i = 0; i < z; i++)
                        {
                            var gameObjectChild = new GameObject("Image" + i);
                            gameObjectChild.transform.parent = gameObject.GetComponent<BuildingInfoIconBehaviour>().content;
                            gameObjectChild.layer = base.gameObject.layer;
                            gameObjectChild.transform.localPosition = new Vector3(0, 0, i * -1);

                            var sprite = gameObjectChild.AddComponent<tk2dSprite>();
                        
                            // The collection is loaded by name for every image; if it is missing,
                            // an error is logged and the child keeps an empty tk2dSprite.
                            var coll = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(buildingVO.IconSpriteCollection);

                            if (coll != null)
                            {
                                sprite.SetSprite(coll, buildingVO.IconSprites[i]);
                                sprite.scale = new Vector3(buildingVO.IconScaleRatio, buildingVO.IconScaleRatio, buildingVO.IconScaleRatio);
                            }
                            else
                            {
                                Debug.LogError("Sprite Collection " + buildingVO.IconSpriteCollection + " is Null !");
                            }
                        }
                    }                   
                }
            }

            //Rubble
            var rubbles = DataManager.Instance.Get<GameModel>().Get<RubbleVO>();

            foreach (var kvp in rubbles)
            {
                var rubble = (RubbleVO)kvp.Value;
                if (rubble.StrongholdLevel == level + 1)
                {
                    var gameObject = Instantiate(buildingIcon.gameObject);
                    gameObject.transform.parent = unlockBoxContent.transform;
                    gameObject.transform.localPosition = new Vector3(80 + (nr * 100), 80, -15);

                    var gameObjectChild = new GameObject("Image");
                    gameObjectChild.transform.parent = gameObject.GetComponent<BuildingInfoIconBehaviour>().content;
                    gameObjectChild.layer = base.gameObject.layer;
                    gameObjectChild.transform.localPosition = new Vector3(0, 20, 0);

                    var sprite = gameObjectChild.AddComponent<tk2dSprite>();

                    var coll = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(rubble.SpriteCollection);

                    if (coll != null)
                    {
                        sprite.SetSprite(coll, rubble.SpriteName);
                        // Rubble icons are scaled to a quarter and tinted with the first three
                        // SpriteColor values as RGB, so SpriteColor needs at least three entries.
                        sprite.scale = new Vector3(0.25f, 0.25f, 1);
                        sprite.color = new Color(rubble.SpriteColor[0], rubble.SpriteColor[1], rubble.SpriteColor[2]);
                    }
                    else
                    {
                        Debug.LogError("Sprite Collection " + rubble.SpriteName + " is Null !");
                    }
                    
                    nr++;
                }
            }

            // Divides the content holder's x by the icon count, so x = -200 with 4 icons becomes
            // -50; this is skipped when no icon was added.
            if (nr > 0)
            {
                unlockBoxContent.transform.localPosition = new Vector3(unlockBoxContent.transform.localPosition.x / nr,
                    unlockBoxContent.transform.localPosition.y, unlockBoxContent.transform.localPosition.z);
            }
        }


        /// <summary>
        /// Lists bastion-troop units whose required bastion level equals level + 1, spaced 100
        /// units apart, and blanks their count labels. Unlike the building list, this one does not
        /// reposition the content holder.
        /// </summary>
        private void ShowUnitsUnlockContent(int level)
        {
            unlockBox.SetActive(true);
            int nr = 0;

            var units = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
            foreach (var kvp in units)
            {
                var unitVO = (UnitVO)kvp.Value;
                if (unitVO.Category == (int)UnitCategory.BastionTroop && unitVO.RequieredBastionLevel == (level + 1))
                {
                    var gameObject = Instantiate(unitIcon.gameObject);
                    gameObject.transform.parent = unlockBoxContent.transform;
                    gameObject.transform.localPosition = new Vector3(80 + (nr * 100), 80, -15);
                    gameObject.GetComponent<UnitInfoIconBehaviour>().unitIcon.SetSprite(unitVO.IconName);
                    gameObject.GetComponent<UnitInfoIconBehaviour>().countLabel.text = string.Empty;

                    nr++;
                }
            }
        }
        
        /// <summary>
        /// Clones the live building's Assets child into buildingIconHolder at 0.8 scale, or 0.42
        /// for the main house; the building must have an Assets child. Upgrades and HouseItems
        /// children are cloned the same way when present, with HouseItems always at 0.8.
        /// </summary>
        private void SetBuildingSprite(BuildingVO vo, int spriteId, BuildingBehaviour building)
        {
            var assetsTransform = building.gameObject.transform.Find("Assets");
            
            GameObject assets = Instantiate(assetsTransform.gameObject);
            assets.transform.parent = buildingIconHolder;
            assets.transform.localPosition = new Vector3(0, 0, 0);
            assets.transform.localScale = new Vector3(0.8f, 0.8f, 1);

            //for walls move the icon down
            if (vo.Category == BuildingCategory.Wall)
            {
                buildingIconHolder.localPosition = buildingIconHolder.localPosition + new Vector3(0, -25, 0);
            }
            
            if (vo.Category == BuildingCategory.MainHouse)
                assets.transform.localScale = new Vector3(0.42f, 0.42f, 1);
            
            var upgradesTransform = building.gameObject.transform.Find("Upgrades");

            if (upgradesTransform != null)
            {
                GameObject upgrades = Instantiate(upgradesTransform.gameObject);
                upgrades.transform.parent = buildingIconHolder;
                upgrades.transform.localPosition = new Vector3(0, 0, 0);
                upgrades.transform.localScale = new Vector3(0.8f, 0.8f, 1);

                if (vo.Category == BuildingCategory.MainHouse)
                    upgrades.transform.localScale = new Vector3(0.42f, 0.42f, 1);
            }
            
            var houseItemsTransform = building.gameObject.transform.Find("HouseItems");

            if (houseItemsTransform != null)
            {
                GameObject houseItems = Instantiate(houseItemsTransform.gameObject);
                houseItems.transform.parent = buildingIconHolder;

                houseItems.transform.localPosition = new Vector3(0, 0, 0);
                houseItems.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
        }

        /// <summary>
        /// Only activates the unlock box; it adds no icons.
        /// </summary>
        private void ShowStrongholdUnlockContent(int level)
        {
            unlockBox.SetActive(true);
        }
    }
}
