using System;
using DG.Core;
using DG.Gameplay;
using DG.Gameplay.Items.BuildingComponent;
using DG.UI;
using DG.UI.Panels;
using DG.UI.Panels.Components;
using DG.View.ButtonBehaviour;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DungeonPark.Example
{
    /// <summary>
    /// What the screens' prefabs and the home scene hold beyond the start: the inner objects that the screens look up
    /// by name or hold in arrays. Each prefab stays a blank one (its scripts get blank labels, sprites and buttons when
    /// asked for); only those inner objects are added here.
    /// </summary>
    public static class ScreenAssets
    {
        private const string ScenePath = "Scenes/" + StartScenes.ManagementScene + "/";

        /// <summary>
        /// Registers the screens' prefabs and adds the system messages to the home scene.
        /// </summary>
        public static void Register()
        {
            ResourceIcons();
            Shop();
            QuestsPanel();
            QuestClaim();
            TroopsPanel();
            TutorialPopup();
            OnBoarding();
            Leaderboard();
            Prefab("Prefabs/Popups/SettingsPanel").GetComponent<SettingsPanelBehaviour>();
            JoinHousePanel();
            Reports();
            ShareTroops();
            Friends();
            BuildingInfoPanel();
            Host.RegisterScene(StartScenes.ManagementScene, () =>
            {
                StartScenes.BuildManagement();
                SystemMessages(StartScenes.ManagementScene);
                BuildMode();
            });
        }

        // The config's icons of the four resources (gems, gold, food, mana)
        private static void ResourceIcons()
        {
            Config config = Prefab(ScenePath + "DungeonGame").GetComponent<Config>();
            config.resourceIcons = new tk2dSprite[4];
            for (int i = 0; i < 4; i++)
            {
                config.resourceIcons[i] = Part<tk2dSprite>(config.gameObject, "ResourceIcon" + i);
                config.resourceIcons[i].spriteId = i;
            }
        }

        // The shop: its main menu and content areas, the main buttons (icon, glass, notification box), the items' area,
        // the workers' content (their count, their buttons' area) and the "no room left" popup's text
        private static void Shop()
        {
            GameObject content = Prefab("Prefabs/Popups/ShopPopupContent");
            Part(content, "Main");
            Part(content, "Content");

            GameObject mainButton = Prefab("Prefabs/Shop/ShopMainButton");
            Part(mainButton, "Icon");
            GameObject glass = Part(mainButton, "GlassBox");
            Part<tk2dSlicedSprite>(glass, "GlassL");
            Part<tk2dSlicedSprite>(glass, "GlassR");
            Part<NotificationBoxBehaviour>(mainButton, "NotificationBox");

            Part(Prefab("Prefabs/Shop/ShopItemScrollableArea"), "Content");

            // a building's price sits in a box, hidden while the building cannot be built
            ShopItemButtonBehaviour item = Prefab("Prefabs/Shop/ShopItemButton").GetComponent<ShopItemButtonBehaviour>();
            item.buildingPriceLabel.transform.SetParent(Part(item.gameObject, "PriceBox").transform, false);

            GameObject workers = Prefab("Prefabs/Shop/ShopWorkersContent");
            Part<tk2dTextMesh>(workers, "WorkersCount");
            Part(workers, "Content");

            Part<tk2dTextMesh>(Prefab("Prefabs/Popups/CreateMoreBlocksInfo"), "InfoLabel");
        }

        // The quests panel: the row it copies per quest, with the row's four rewards (gems, gold, food, mana)
        private static void QuestsPanel()
        {
            QuestsPanelBehaviour panel = Prefab("Prefabs/Popups/QuestPanel").GetComponent<QuestsPanelBehaviour>();
            panel.item = Part<QuestPanelItemBehaviour>(panel.gameObject, "Item");
            panel.item.rewards = Parts(panel.item.gameObject, "Reward", 4);
        }

        // The quest claim: its four rewards (gems, gold, food, mana)
        private static void QuestClaim()
        {
            ClaimQuestPanelBehaviour panel = Prefab("Prefabs/Popups/ClaimQuestPanel").GetComponent<ClaimQuestPanelBehaviour>();
            panel.rewards = Parts(panel.gameObject, "Reward", 4);
        }

        // The troops panel: the row it copies per bastion, with the row's unit icon, which it copies per unit
        private static void TroopsPanel()
        {
            TroopsPanelBehaviour panel = Prefab("Prefabs/Popups/TroopsPanel").GetComponent<TroopsPanelBehaviour>();
            panel.item = Part<TroopsPanelItemBehaviour>(panel.gameObject, "Item");
            panel.item.unitIcon = Part<UnitInfoIconBehaviour>(panel.item.gameObject, "UnitIcon");
        }

        // The help's tutorial popup: its three slides (the script is internal to the game)
        private static void TutorialPopup()
        {
            Type script = typeof(PopupManager).Assembly.GetType("DG.UI.TutorialPopupBehaviour");
            Component popup = Prefab("Prefabs/Popups/TutorialPopup").GetComponent(script);
            script.GetField("steps").SetValue(popup, Parts(popup.gameObject, "Step", 3));
        }

        // The tutorial's onboarding: its six slides (arrival, smoke, message, villain, rebuild, traditions), each with its
        // "tap to continue" label (the script is internal to the game)
        private static void OnBoarding()
        {
            Type script = typeof(PopupManager).Assembly.GetType("DG.UI.OnBoardingContentBehaviour");
            Component onBoarding = Prefab("Prefabs/Popups/OnBoarding").GetComponent(script);
            GameObject[] steps = Parts(onBoarding.gameObject, "Step", 6);
            foreach (GameObject step in steps)
            {
                Part<tk2dTextMesh>(step, "TapTocontinueLabel");
            }
            script.GetField("steps").SetValue(onBoarding, steps);
        }

        // The leaderboard: the row it copies, and its tabs' graphics
        private static void Leaderboard()
        {
            foreach (string prefab in new[] { "LeaderboardPanel", "LeaderboardCyclePanel" })
            {
                LeaderboardPanelBehaviour panel = Prefab("Prefabs/Popups/" + prefab).GetComponent<LeaderboardPanelBehaviour>();
                panel.item = Part<LeaderboardPanelItemBehaviour>(panel.gameObject, "Item");
                foreach (tk2dUIItem tab in new[] { panel.topPlayersButton, panel.topLikesButton, panel.topAlliancesButton, panel.topCyclesButton })
                {
                    Part<tk2dSlicedSprite>(tab.gameObject, "ButtonGraphic");
                }
            }
        }

        // The house panel's icon, which it copies per house
        private static void JoinHousePanel()
        {
            JoinHousePanelBehaviour panel = Prefab("Prefabs/Popups/JoinHousePanel").GetComponent<JoinHousePanelBehaviour>();
            panel.houseIcon = Part<HouseIconBehaviour>(panel.gameObject, "HouseIcon");
        }

        // The reports panel: the defense report it copies (its rewards and the icon it copies per attacking unit),
        // the row of a like or a house gift, and its tabs' graphics
        private static void Reports()
        {
            ReportsPanelBehaviour panel = Prefab("Prefabs/Popups/ReportsPanel").GetComponent<ReportsPanelBehaviour>();
            panel.reportItem = Part<ReportsPanelItemBehaviour>(panel.gameObject, "ReportItem");
            panel.reportItem.unitIcon = Part<UnitInfoIconBehaviour>(panel.reportItem.gameObject, "UnitIcon");
            panel.reportItem.rewards = Parts(panel.reportItem.gameObject, "Reward", 4);
            panel.likeAndTroopItem = Part<ReportsLikeAndTroopPanelItemBehaviour>(panel.gameObject, "LikeAndTroopItem");
            foreach (tk2dUIItem tab in new[] { panel.battlesButton, panel.likesButton, panel.troopsButton })
            {
                Part<tk2dSlicedSprite>(tab.gameObject, "ButtonGraphic");
            }
        }

        // The share-troops panel: the request row it copies, whose sent-troops label sits in a box that the player's own row
        // hides, and whose "requested" mark is hidden until it is the player's own row
        private static void ShareTroops()
        {
            ShareTroopsPanelBehaviour panel = Prefab("Prefabs/Popups/ShareTroopsPanel").GetComponent<ShareTroopsPanelBehaviour>();
            panel.item = Part<ShareTroopsPanelItemBehaviour>(panel.gameObject, "Item");
            panel.item.troopsSentLabel = Part<tk2dTextMesh>(Part(panel.item.gameObject, "TroopsSent"), "TroopsSentLabel");
            panel.item.requested.SetActive(false);
        }

        // The friends panel's row, which it copies per friend
        private static void Friends()
        {
            FriendsPanelBehaviour panel = Prefab("Prefabs/Popups/FriendsPanel").GetComponent<FriendsPanelBehaviour>();
            panel.item = Part<FriendsPanelItemBehaviour>(panel.gameObject, "Item");
        }

        // The building info panel: the unit icon that it copies for each kind of troop in a bastion
        private static void BuildingInfoPanel()
        {
            BuildingInfoPanelBehaviour panel = Prefab("Prefabs/Popups/BuildingInfoPanel").GetComponent<BuildingInfoPanelBehaviour>();
            panel.unitIcon = Part<UnitInfoIconBehaviour>(panel.gameObject, "UnitIcon");
        }

        /// <summary>
        /// The HUD's system messages in a scene (the script is internal to the game).
        /// </summary>
        internal static void SystemMessages(string scene)
        {
            GameObject messages = (GameObject)Object.Instantiate(Resources.Load("Scenes/" + scene + "/SystemMessage"));
            messages.name = "SystemMessage";
            messages.GetComponent(typeof(PopupManager).Assembly.GetType("DG.UI.SystemMessageBehaviour"));
        }

        // The game's build mode, entered from the shop: the new building with its confirm and cancel buttons
        private static void BuildMode()
        {
            GameObject arrows = Prefab("Prefabs/Paths/Arrows");
            foreach (string arrow in new[] { "ArrowW", "ArrowE", "ArrowS", "ArrowN" })
            {
                Part(arrows, arrow);
            }
            foreach (string ground in new[] { "4x4Green", "4x4Red", "3x3Green", "3x3Red" })
            {
                Part<tk2dStaticSpriteBatcher>(arrows, ground);
            }
            SceneObject("BuildingArrows").GetComponent<BuildingArrows>();

            BuildState build = new BuildState();
            build.confirmButton = SceneObject("ConfirmBuildButton").GetComponent<tk2dUIItem>();
            build.cancelButton = SceneObject("CancelBuildButton").GetComponent<tk2dUIItem>();
            // the buttons' holder in the HUD, to which they go back once the building is placed
            GameObject holder = SceneObject("BuildButtons");
            build.confirmButton.transform.SetParent(holder.transform, false);
            build.cancelButton.transform.SetParent(holder.transform, false);

            PlayMakerFSM fsm = GameObject.Find("DungeonGame").GetComponent<PlayMakerFSM>();
            fsm.AddState("BuildState", build);
            fsm.AddTransition("GamePlayState", "OnShopBuildingButtonClicked", "BuildState");
            fsm.AddTransition("BuildState", "OnBuildModeExit", "GamePlayState");
        }

        private static GameObject SceneObject(string name)
        {
            GameObject sceneObject = (GameObject)Object.Instantiate(Resources.Load(ScenePath + name));
            sceneObject.name = name;
            return sceneObject;
        }

        private static GameObject Prefab(string path)
        {
            return (GameObject)Resources.Load(path);
        }

        // An inner object of a blank prefab, itself blank
        private static GameObject Part(GameObject parent, string name)
        {
            GameObject part = (GameObject)Resources.Load(ScenePath + "Parts/" + Guid.NewGuid());
            part.name = name;
            part.transform.SetParent(parent.transform, false);
            return part;
        }

        // Inner objects named after their index (Reward0, Reward1...)
        private static GameObject[] Parts(GameObject parent, string name, int count)
        {
            GameObject[] parts = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                parts[i] = Part(parent, name + i);
            }
            return parts;
        }

        private static T Part<T>(GameObject parent, string name) where T : Component
        {
            return Part(parent, name).GetComponent<T>();
        }
    }
}
