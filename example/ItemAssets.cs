using System;
using System.Reflection;
using Assets.Scripts.Gameplay.Items.BuildingComponent;
using DG.Core;
using DG.Gameplay;
using DG.Gameplay.Items.BuildingComponent;
using DG.Gameplay.Items.Pits;
using DG.Gameplay.Items.Units;
using DG.UI;
using DG.UI.Panels;
using DG.UI.Panels.Components;
using DG.View.ButtonBehaviour;
using UnityEngine;

namespace DungeonPark.Example
{
    /// <summary>
    /// The items' prefabs, as their prefab files held them: each kind of item with its scripts, their inspector fields
    /// set to blank objects of the engine and plug-in types, and the inner objects that the scripts find by name.
    /// </summary>
    public static class ItemAssets
    {
        /// <summary>
        /// The item prefabs that the example's game data names, and the building menu in the home scene.
        /// </summary>
        public static void Register()
        {
            RegisterBuilding("Stronghold");
            RegisterBuilding("GoldStorage", typeof(StorageComponent));
            RegisterBuilding("Bastion", typeof(TrainComponent));
            RegisterBuilding("Tower", typeof(TowerComponent), typeof(OffensiveComponent));
            RegisterBuilding("House", typeof(HouseBuildingComponent));
            RegisterBuilding("CollectorHouse", typeof(WorkerHouseComponent));
            RegisterBuilding("Academy", typeof(ResearchComponent));
            RegisterBuilding("Hatchery", typeof(HatcheryComponent));
            RegisterPrefab("Prefabs/Buildings/ResourcePit", typeof(PitBehaviour), typeof(PitsComponent), typeof(BuildingMainComponent));
            RegisterPrefab("Prefabs/Buildings/VideoBuilding", typeof(VideoBuildingBehaviour), typeof(BuildingMainComponent));
            RegisterPrefab("Prefabs/Buildings/BarbarianCamp", typeof(BarbarianCampBehaviour), typeof(BarbarianCampComponent), typeof(BuildingMainComponent));
            RegisterPrefab("Prefabs/Buildings/Rubble", typeof(RubbleBehaviour), typeof(MapPositionComponent), typeof(RubbleComponent), typeof(BuildingMainComponent));
            RegisterPrefab("Prefabs/Projectiles/Arrow", typeof(ProjectileBehaviour));
            RegisterUnit("Swordsman", typeof(SwordmanBehaviour));
            RegisterUnit("Worker", typeof(WorkerBehaviour));
            HomeScene();
            TrainPanel();
            RubbleMenu();
            ExpeditionPanel();
            ResearchPanel();
            ResourceColors();
        }

        // The colours of the four resources in the game's config (the collect effects' amounts)
        private static void ResourceColors()
        {
            string path = "Scenes/" + StartScenes.ManagementScene + "/DungeonGame";
            Config config = ((GameObject)Resources.Load(path)).GetComponent<Config>();
            config.resourceColor = new[] { Color.white, Color.white, Color.white, Color.white };
            Host.RegisterAsset(path, config.gameObject);
        }

        // The hatchery's expedition panel: the prefabs of its expedition buttons and of its reward (dragon) buttons; the list
        // holds the expedition buttons, the details (shown once one is picked) its price, time, picture, rewards and start button,
        // and the box of a running expedition (hidden, "none" shown, until one runs) its time and hurry button
        private static void ExpeditionPanel()
        {
            GameObject panel = (GameObject)Resources.Load("Prefabs/Popups/ExpeditionPanel");
            GameObject button = Host.NewPrefab("ExpeditionButton");
            AddScripts(button, new[] { typeof(ExpeditionButtonBehaviour) });
            GameObject dragon = Host.NewPrefab("DragonButton");
            AddScripts(dragon, new[] { typeof(DragonButtonBehaviour) });
            ExpeditionPanelBehaviour expedition = panel.GetComponent<ExpeditionPanelBehaviour>();
            expedition.buttonPrefab = button.GetComponent<ExpeditionButtonBehaviour>();
            expedition.dragonButtonPrefab = dragon.GetComponent<DragonButtonBehaviour>();
            Into(expedition.expeditionListContent.transform, expedition.content);
            Into(expedition.expeditionDetailsContent.transform, expedition.priceIcon, expedition.priceLabel, expedition.timerLabel,
                expedition.iconSprite, expedition.unitContent, expedition.startExpeditionButton);
            Into(expedition.box, expedition.remainingTimeLabel, expedition.hurryButton, expedition.hurryGemsLabel);
            expedition.box.gameObject.SetActive(false);
            Host.RegisterAsset("Prefabs/Popups/ExpeditionPanel", panel);
        }

        // The academy's research panel: the troops' buttons in the train content (hidden while a troop's info or upgrade shows),
        // and the box of a running research (hidden, "none" shown, until one runs) with its troop's levels, time and hurry button
        private static void ResearchPanel()
        {
            GameObject panel = (GameObject)Resources.Load("Prefabs/Popups/ResearchPanel");
            ResearchPanelBehaviour research = panel.GetComponent<ResearchPanelBehaviour>();
            Into(research.trainContent, research.trainUnitButtonsAnchor);
            Into(research.promotionBox, research.fromIcon, research.toIcon, research.fromLabel, research.toLabel,
                research.remainingTimeLabel, research.hurryButton, research.hurryGemsLabel);
            research.promotionBox.gameObject.SetActive(false);
            Host.RegisterAsset("Prefabs/Popups/ResearchPanel", panel);
        }

        // Puts the parts in the box that shows and hides them
        private static void Into(Transform box, params Component[] parts)
        {
            foreach (Component part in parts)
            {
                part.transform.SetParent(box, false);
            }
        }

        // The building menu's price of a rubble's removal
        private static void RubbleMenu()
        {
            string path = "Scenes/" + StartScenes.ManagementScene + "/BuildingMenu";
            GameObject menu = (GameObject)Resources.Load(path);
            GameObject price = StartScenes.Child(menu, "RubblePriceLabel");
            AddScripts(price, new[] { typeof(PriceLabelWithIconBehaviour) });
            menu.GetComponent<BuildingMenu>().rubblePriceLabel = price.GetComponent<PriceLabelWithIconBehaviour>();
            Host.RegisterAsset(path, menu);
        }

        // The bastion's troops panel: one queue slot for each troop the bastion trains (units 1 to 5: swordsman, archer,
        // beast, thief and wraith, as UnitBehaviour names them), each slot the parent of its remove button
        private static void TrainPanel()
        {
            GameObject panel = (GameObject)Resources.Load("Prefabs/Popups/BastionProduceTroopsPanel");
            QueuedUnitComponentBehaviour[] slots = new QueuedUnitComponentBehaviour[5];
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject slot = StartScenes.Child(panel, "QueuedUnit" + (i + 1));
                AddScripts(slot, new[] { typeof(QueuedUnitComponentBehaviour) });
                slots[i] = slot.GetComponent<QueuedUnitComponentBehaviour>();
                slots[i].unitId = i + 1;
            }
            panel.GetComponent<BastionProduceTroopsPanelBehaviour>().queuedUnits = slots;
            Host.RegisterAsset("Prefabs/Popups/BastionProduceTroopsPanel", panel);
        }

        // The home scene's building menu (the hurry button's graphic, the info label that the pits find by name),
        // the fill sprites of the resources in the game's config, and the building upgrade panel
        private static void HomeScene()
        {
            string scenePath = "Scenes/" + StartScenes.ManagementScene + "/";
            GameObject menu = (GameObject)Resources.Load(scenePath + "BuildingMenu");
            StartScenes.Child(menu.GetComponent<BuildingMenu>().hurryButton.gameObject, "ButtonGraphic").AddComponent<tk2dSlicedSprite>();
            StartScenes.Child(menu, "InfoLabel").AddComponent<tk2dTextMesh>();
            Host.RegisterAsset(scenePath + "BuildingMenu", menu);

            Config config = ((GameObject)Resources.Load(scenePath + "DungeonGame")).GetComponent<Config>();
            config.resourceFill = new tk2dClippedSprite[4];
            for (int i = 0; i < 4; i++)
            {
                config.resourceFill[i] = StartScenes.Child(config.gameObject, "ResourceFill" + i).AddComponent<tk2dClippedSprite>();
            }
            Host.RegisterAsset(scenePath + "DungeonGame", config.gameObject);

            // The upgrade panel's button graphic, which blinks while the upgrade is affordable, and the icons that it copies
            // for the units and buildings that the next level unlocks
            GameObject upgradePanel = (GameObject)Resources.Load("Prefabs/Popups/BuildingUpgradePanel");
            BuildingUpgradePanelBehaviour upgrade = upgradePanel.GetComponent<BuildingUpgradePanelBehaviour>();
            StartScenes.Child(upgrade.upgradeButton.gameObject, "ButtonGraphic").AddComponent<tk2dSlicedSprite>();
            GameObject unitIcon = StartScenes.Child(upgradePanel, "UnitIcon");
            AddScripts(unitIcon, new[] { typeof(UnitInfoIconBehaviour) });
            upgrade.unitIcon = unitIcon.GetComponent<UnitInfoIconBehaviour>();
            GameObject buildingIcon = StartScenes.Child(upgradePanel, "BuildingIcon");
            AddScripts(buildingIcon, new[] { typeof(BuildingInfoIconBehaviour) });
            upgrade.buildingIcon = buildingIcon.GetComponent<BuildingInfoIconBehaviour>();
            Host.RegisterAsset("Prefabs/Popups/BuildingUpgradePanel", upgradePanel);
        }

        /// <summary>
        /// A building (Resources/Prefabs/Buildings/name): its behaviour, menu, info and construction, the scripts of its kind,
        /// and its sprites under "Assets".
        /// </summary>
        public static GameObject RegisterBuilding(string name, params Type[] scripts)
        {
            GameObject prefab = RegisterPrefab("Prefabs/Buildings/" + name, typeof(BuildingBehaviour), typeof(BuildingMainComponent),
                typeof(InfoComponent), typeof(ConstructionComponent), typeof(DetectionComponent));
            AddScripts(prefab, scripts);
            Host.RegisterAsset("Prefabs/Buildings/" + name, prefab);
            return prefab;
        }

        /// <summary>
        /// A unit (Resources/Prefabs/Units/name): its behaviour, its movement, sprite, shadow and debug label.
        /// </summary>
        public static GameObject RegisterUnit(string name, Type behaviour)
        {
            GameObject prefab = RegisterPrefab("Prefabs/Units/" + name, behaviour, typeof(GridMovementComponent), typeof(DetectionComponent), typeof(OffensiveComponent),
                typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(PlayMakerFSM));
            prefab.GetComponent<PlayMakerFSM>().AddState("Idle");
            StartScenes.Child(prefab, "Shadow");
            StartScenes.Child(prefab, "DebugText").AddComponent<tk2dTextMesh>();
            Host.RegisterAsset("Prefabs/Units/" + name, prefab);
            return prefab;
        }

        /// <summary>
        /// A prefab carrying the scripts given, its sprite under "Assets/MainSprite0", registered under the path.
        /// </summary>
        public static GameObject RegisterPrefab(string path, params Type[] scripts)
        {
            GameObject prefab = Host.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
            StartScenes.Child(StartScenes.Child(prefab, "Assets"), "MainSprite0").AddComponent<tk2dSprite>();
            AddScripts(prefab, scripts);
            Host.RegisterAsset(path, prefab);
            return prefab;
        }

        internal static void AddScripts(GameObject prefab, Type[] scripts)
        {
            foreach (Type script in scripts)
            {
                if (prefab.GetComponent(script) == null)
                {
                    prefab.AddComponent(script);
                }
            }
            foreach (Component component in prefab.GetComponents(typeof(MonoBehaviour)))
            {
                SetInspectorFields(component);
            }
        }

        // The script's inspector fields of engine and plug-in types that are not set yet get blank objects under the prefab
        private static void SetInspectorFields(Component component)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(component) != null)
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    if (fieldType == typeof(GameObject))
                    {
                        field.SetValue(component, StartScenes.Child(component.gameObject, field.Name));
                    }
                    else if (fieldType == typeof(Transform))
                    {
                        field.SetValue(component, StartScenes.Child(component.gameObject, field.Name).transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && IsPlugIn(fieldType))
                    {
                        field.SetValue(component, StartScenes.Child(component.gameObject, field.Name).AddComponent(fieldType));
                    }
                    else if (fieldType.IsArray && fieldType.GetElementType() == typeof(GameObject))
                    {
                        field.SetValue(component, new GameObject[0]);
                    }
                }
            }
        }

        private static bool IsPlugIn(Type type)
        {
            return type.Namespace == null ? type.Name.StartsWith("tk2d") : type.Namespace.StartsWith("UnityEngine");
        }
    }
}
