using System;
using System.Collections.Generic;
using System.IO;
using DG.Core;
using DG.Gameplay;
using DG.Gameplay.Items.BuildingComponent;
using DG.Gameplay.Items.Pits;
using DG.Gameplay.Items.Units;
using DG.Model;
using DG.UI;
using DG.UI.Panels;
using DG.View.ButtonBehaviour;
using DungeonPark.Example;
using GameSparks;
using UnityEngine;
using Xunit;

namespace DungeonPark.Tests
{
    // The items as the game places them: the home scene started by the example, its map loaded from the server's Map
    // (Items/GetSaveGameR.json: a 10 x 10 map centred in the 20 x 20 dungeon, so map (x, y) is block (x + 5, y + 5)).
    public class ItemTests
    {
        /// <summary>
        /// Read when each request arrives, so answers added after StartHome apply to every later
        /// request.
        /// </summary>
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        /// <summary>
        /// JSON files are read from the Items folder next to the test assembly; a missing file
        /// throws.
        /// </summary>
        private static string Data(string name)
        {
            return File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Items", name + ".json"));
        }

        /// <summary>
        /// Fetched from DataManager on each use, so after LoadManagement it gives whatever map
        /// model is current then.
        /// </summary>
        private static MapModel Map
        {
            get { return DataManager.Instance.Get<MapModel>(); }
        }

        // building: a map building placed at map (0, 7), block (5, 12), for this test
        private void StartHome(string building = null)
        {
            Host.Reset();
            GameSparksServer.Reset();
            StartScenes.Register(StartScenes.DefaultServerFolder);
            answers["GetGameDataR"] = Data("GetGameDataR");
            // The building goes in by replacing the exact text of the map (0, 7) entry, so it is
            // placed only while GetSaveGameR.json holds that entry written exactly this way.
            answers["GetSaveGameR"] = building == null ? Data("GetSaveGameR") : Data("GetSaveGameR").Replace("{\"X\":0,\"Y\":7,\"Path\":true}",
                "{\"X\":0,\"Y\":7,\"Path\":true,\"Building\":" + building + "}");
            GameSparksServer.Responder = r => answers.ContainsKey(r.Service) ? answers[r.Service] : GameSparksServer.ReadAnswerFile(r);
            StartScenes.Start();
            // The result of Host.Run is asserted, so a home state not reached within 60 s fails
            // the test here.
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
        }

        [Fact]
        public void TheDungeonLoadedFromTheServerMapHoldsEachBuildingOnItsBlocks()
        {
            StartHome();

            // Map (0, 0) plus the offset of 5 gives block (5, 5), the stronghold's main block.
            Block stronghold = Map.GetBlock(5, 5);
            Assert.Equal(1, stronghold.Building.BuildingData.id);
            // (7, 7) is another block the stronghold covers, and GetMainBlock maps it back to (5,
            // 5).
            Assert.Same(stronghold, Map.GetMainBlock(7, 7));
            Assert.Same(stronghold, Assert.Single(Map.BuildingsByCategory[BuildingCategory.Stronghold]));
            // The single tower's main block is (12, 12), which is map (7, 7).
            Assert.Same(Map.GetBlock(12, 12), Assert.Single(Map.BuildingsByCategory[BuildingCategory.Tower]));
            Assert.Equal(6, Map.BuildingsByCategory[BuildingCategory.None].Count);
            Assert.Equal(new[] { Map.GetBlock(9, 9) }, Map.FindBlocksByBuildingId(2));
            Assert.Equal(2, DataManager.Instance.Get<UnitModel>().Workers.Count);
            // The one pit lies at block (1, 7), left of the map's blocks 5 to 14.
            Assert.Same(Map.GetBlock(1, 7), Assert.Single(Map.Pits));

            int x, y;
            // A size of 2 covers blocks (6, 8) to (7, 9), and the test expects them not all to be
            // free.
            Assert.False(Map.IsBuildable(6, 8, 2));
            // Blocks (5, 12) to (6, 13) are free; StartHome's building goes on this same spot.
            Assert.True(Map.IsBuildable(5, 12, 2));
            // out of the map's inner area (3 to 16)
            Assert.False(Map.IsBuildable(16, 16, 2));
            // The first free 2 x 2 spot it reports is that same block, (5, 12).
            Assert.True(Map.GetNextBlockToBuild(2, out x, out y));
            Assert.Equal(new[] { 5, 12 }, new[] { x, y });

            Assert.True(Map.IsAllLinkedToEnter());
            // Activating block (4, 4), just outside the map's corner at (5, 5), leaves the map no
            // longer all linked to the enter.
            Map.GetBlock(4, 4).Activate();
            Assert.False(Map.IsAllLinkedToEnter());
        }

        [Fact]
        public void ABuildingUpgradeStartedAndFinishedRaisesItsLevelAndFreesTheWorker()
        {
            StartHome();
            answers["BuildingUpgradeR"] = "{\"Success\":true,\"Data\":{\"Resources\":[40,1100,800,300]}}";
            UnitModel units = DataManager.Instance.Get<UnitModel>();
            BuildingBehaviour stronghold = Map.GetBlock(5, 5).Building;

            stronghold.GetComponent<BuildingMainComponent>().Select();
            GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().upgradeButton.Click();
            ((BuildingUpgradePanelBehaviour)UnityEngine.Object.FindObjectOfType(typeof(BuildingUpgradePanelBehaviour))).upgradeButton.Click();

            // The save holds two workers (see above); the upgrade takes one until it finishes.
            Assert.True(Host.Run(2f, () => units.GetAvailableWorkersCount() == 1));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "BuildingUpgradeR");
            // The stronghold is named by block (5, 5), not by its map position (0, 0).
            Assert.Equal("5 5", request.Data.BaseData["buildingX"] + " " + request.Data.BaseData["buildingY"]);
            // Index 1 of the answer's Resources [40,1100,800,300] is gold.
            Assert.Equal(1100, DataManager.Instance.Get<UserModel>().GetResource(Resource.Gold));
            Assert.Equal(1, stronghold.StatsComponent.level);

            // Levels[1] of the stronghold takes 30 s
            Assert.True(Host.Run(35f, () => stronghold.StatsComponent.level == 2));
            Assert.Equal(2, units.GetAvailableWorkersCount());
        }

        [Fact]
        public void AnUpgradeCancelledSendsCancelBuildingUpgradeRGivesTheResourcesBackAndFreesTheWorker()
        {
            StartHome();
            answers["BuildingUpgradeR"] = "{\"Success\":true,\"Data\":{\"Resources\":[40,1100,800,300]}}";
            answers["CancelBuildingUpgradeR"] = "{\"Success\":true,\"Data\":{\"Resources\":[40,1200,800,300]}}";
            UnitModel units = DataManager.Instance.Get<UnitModel>();
            BuildingBehaviour stronghold = Map.GetBlock(5, 5).Building;
            ConstructionComponent construction = stronghold.GetComponent<ConstructionComponent>();
            BuildingMenu menu = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>();

            stronghold.GetComponent<BuildingMainComponent>().Select();
            menu.upgradeButton.Click();
            ((BuildingUpgradePanelBehaviour)UnityEngine.Object.FindObjectOfType(typeof(BuildingUpgradePanelBehaviour))).upgradeButton.Click();
            // Waits up to 2 s for the upgrade's answer to put the construction in progress.
            Assert.True(Host.Run(2f, () => construction.state == ConstructionComponent.ConstructionState.InProgress));

            // the upgrade's answer selected the stronghold again: its menu shows the cancel button
            menu.cancelButton.Click();
            // A frame runs before FindObjectOfType looks for the cancel confirmation.
            Host.Step();
            ((CancelConstructionContentBehaviour)UnityEngine.Object.FindObjectOfType(typeof(CancelConstructionContentBehaviour))).okButton.Click();

            Assert.True(Host.Run(2f, () => construction.state == ConstructionComponent.ConstructionState.Ready));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "CancelBuildingUpgradeR");
            Assert.Equal("5 5", request.Data.BaseData["buildingX"] + " " + request.Data.BaseData["buildingY"]);
            // The gold comes from index 1 of CancelBuildingUpgradeR's Resources,
            // [40,1200,800,300].
            Assert.Equal(1200, DataManager.Instance.Get<UserModel>().GetResource(Resource.Gold));
            Assert.Equal(2, units.GetAvailableWorkersCount());
            // The cancelled upgrade leaves the level at 1.
            Assert.Equal(1, stronghold.StatsComponent.level);
        }

        [Fact]
        public void ANewBuildingsConstructionCancelledTakesItOffTheMapAndFreesTheWorker()
        {
            // an academy whose construction (level 0) ends 100 s after the server's time (DeviceAuthenticationRequest's UTCTime)
            StartHome("{\"Id\":7,\"Level\":0,\"EndConstructionTime\":1700000100}");
            answers["CancelBuildingUpgradeR"] = "{\"Success\":true,\"Data\":{\"Resources\":[40,1300,800,300]}}";
            UnitModel units = DataManager.Instance.Get<UnitModel>();
            Block block = Map.GetBlock(5, 12);
            BuildingBehaviour academy = block.Building;
            // Of the two workers, one is busy on the academy's construction.
            Assert.Equal(1, units.GetAvailableWorkersCount());

            academy.GetComponent<BuildingMainComponent>().Select();
            GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().cancelButton.Click();
            Host.Step();
            ((CancelConstructionContentBehaviour)UnityEngine.Object.FindObjectOfType(typeof(CancelConstructionContentBehaviour))).okButton.Click();

            // A destroyed object compares equal to null here, so this waits for the academy itself
            // to go.
            Assert.True(Host.Run(2f, () => academy == null));
            // The academy is cleared from its block, from the id lookup and from both category
            // lists.
            Assert.Null(block.Building);
            Assert.Empty(Map.FindBlocksByBuildingId(7));
            Assert.DoesNotContain(block, Map.BuildingsByCategory[BuildingCategory.None]);
            Assert.DoesNotContain(block, Map.BuildingsByCategory[BuildingCategory.Academy]);
            // 1300 is index 1 of the cancel answer's Resources.
            Assert.Equal(1300, DataManager.Instance.Get<UserModel>().GetResource(Resource.Gold));
            Assert.Equal(2, units.GetAvailableWorkersCount());
        }

        [Fact]
        public void ATroopTrainedInTheBastionLeavesTheQueueAsAUnit()
        {
            StartHome();
            // The answer carries no Data, so no resources are set from it.
            answers["TrainTroopsR"] = "{\"Success\":true}";
            UserModel user = DataManager.Instance.Get<UserModel>();
            Block bastion = Map.GetBlock(5, 9);
            TrainComponent train = bastion.Building.GetComponent<TrainComponent>();

            bastion.Building.GetComponent<BuildingMainComponent>().Select();
            GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().trainButton.Click();
            // the example's data has one bastion troop, the swordsman
            TrainUnitButtonBehaviour swordsman = (TrainUnitButtonBehaviour)UnityEngine.Object.FindObjectOfType(typeof(TrainUnitButtonBehaviour));
            swordsman.button.Click();

            // One queue entry holding one troop, put there by the click alone, before any frame
            // runs.
            Assert.Single(Assert.Single(train.queue).Queue);
            // Food, index 2 of the resources, drops from 800 to 750 at once, before TrainTroopsR
            // is even sent.
            Assert.Equal(750, user.GetResource(Resource.Food));
            Assert.True(Host.Run(2f, () => GameSparksServer.Received.Exists(r => r.Service == "TrainTroopsR")));
            // No unit is at the bastion while the troop trains.
            Assert.Empty(bastion.GetAllUnitsOfSpawnBlock(bastion));

            // the swordsman trains in 5 s
            Assert.True(Host.Run(8f, () => train.queue.Count == 0));
            // Unit id 1 is the swordsman.
            Assert.Equal(1, Assert.Single(bastion.GetAllUnitsOfSpawnBlock(bastion)).UnitData.id);
            Assert.Equal("x1", swordsman.amountLbl.text);
        }

        [Fact]
        public void AUnitResearchedInTheAcademySendsUpgradeTroopRAndRaisesTheUnitsLevelWhenItEnds()
        {
            StartHome("{\"Id\":7,\"Level\":1}");
            answers["UpgradeTroopR"] = "{\"Success\":true,\"Data\":{\"Resources\":[40,1200,800,200]}}";
            UserModel user = DataManager.Instance.Get<UserModel>();
            ResearchComponent academy = Map.GetBlock(5, 12).Building.GetComponent<ResearchComponent>();

            academy.GetComponent<BuildingMainComponent>().Select();
            GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().researchButton.Click();
            ResearchPanelBehaviour panel = (ResearchPanelBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ResearchPanelBehaviour));
            // nothing researching: "none" and no hurry button
            Assert.True(panel.noPromotionLabel.activeInHierarchy);
            // The hurry button shows only while a research runs.
            Assert.False(panel.hurryButton.gameObject.activeInHierarchy);
            // the swordsman (level 1 of 0, 1, 2) is researched to level 2
            ((ResearchUnitButtonBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ResearchUnitButtonBehaviour))).button.Click();
            ((UnitUpgradePanelBehaviour)UnityEngine.Object.FindObjectOfType(typeof(UnitUpgradePanelBehaviour))).upgradeButton.Click();
            // It shows as soon as the upgrade is clicked, before the server answers.
            Assert.True(panel.hurryButton.gameObject.activeInHierarchy);

            Assert.True(Host.Run(2f, () => GameSparksServer.Received.Exists(r => r.Service == "UpgradeTroopR")));
            // BaseData's value type is not fixed here, so it is compared as text.
            Assert.Equal("1", GameSparksServer.Received.Find(r => r.Service == "UpgradeTroopR").Data.BaseData["unitId"].ToString());
            // Mana is index 3 of the answer's Resources, [40,1200,800,200].
            Assert.Equal(200, user.GetResource(Resource.Mana));
            // The level stays 1 until the research time is over.
            Assert.Equal(1, user.GetUnitLevel(1));

            // Levels[1] of the swordsman researches in 10 s
            Assert.True(Host.Run(12f, () => user.GetUnitLevel(1) == 2));
            // Once the research is done, no time remains.
            Assert.Equal(0, academy.remainingTime);
        }

        [Fact]
        public void AHatcheryExpeditionSendsStartExpeditionRAndItsEggHatchesTheRewardUnit()
        {
            StartHome("{\"Id\":8,\"Level\":1}");
            // The answer names the expedition and its reward unit, id 1, which the hatched egg
            // later produces.
            answers["StartExpeditionR"] = "{\"Success\":true,\"Data\":{\"Resources\":[40,1100,800,300],\"Expedition\":{\"Id\":1,\"Reward\":{\"UnitId\":1}}}}";
            answers["HatchEggR"] = "{\"Success\":true,\"Data\":{\"UnitId\":1}}";
            Block block = Map.GetBlock(5, 12);
            HatcheryComponent hatchery = block.Building.GetComponent<HatcheryComponent>();
            BuildingMenu menu = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>();

            hatchery.GetComponent<BuildingMainComponent>().Select();
            menu.expeditionButton.Click();
            ExpeditionPanelBehaviour panel = (ExpeditionPanelBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ExpeditionPanelBehaviour));
            // nothing picked nor running: "none", and no start or hurry button
            Assert.True(panel.noLabel.activeInHierarchy);
            Assert.False(panel.startExpeditionButton.gameObject.activeInHierarchy || panel.hurryButton.gameObject.activeInHierarchy);
            ((ExpeditionButtonBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ExpeditionButtonBehaviour))).button.Click();
            panel.startExpeditionButton.Click();
            Assert.True(panel.hurryButton.gameObject.activeInHierarchy);

            // Gold at 1100, index 1 of the answer's Resources, shows the answer has been handled.
            Assert.True(Host.Run(2f, () => DataManager.Instance.Get<UserModel>().GetResource(Resource.Gold) == 1100));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "StartExpeditionR");
            // Block (5, 12) and expedition 1 are sent.
            Assert.Equal("5 12 1", request.Data.BaseData["buildingX"] + " " + request.Data.BaseData["buildingY"] + " " + request.Data.BaseData["expeditionId"]);

            // the expedition takes 10 s; then the selected hatchery's menu offers to hatch its egg
            Assert.True(Host.Run(12f, () => menu.hatchButton.gameObject.activeSelf));
            // The egg is not hatched until the hatch button is clicked.
            Assert.Empty(block.GetAllUnitsOfSpawnBlock(block));
            menu.hatchButton.Click();

            Assert.True(Host.Run(2f, () => block.GetAllUnitsOfSpawnBlock(block).Count == 1));
            Assert.Equal(1, block.GetAllUnitsOfSpawnBlock(block)[0].UnitData.id);

            // the hatched unit dies: selected again, the hatchery offers a new expedition
            block.GetAllUnitsOfSpawnBlock(block)[0].DefensiveComponent.Destroy();
            // Selecting the hatchery again refreshes its menu after the unit's death.
            hatchery.GetComponent<BuildingMainComponent>().Select();
            Assert.True(menu.expeditionButton.gameObject.activeSelf);
            Assert.False(menu.hatchButton.gameObject.activeSelf);
        }

        [Fact]
        public void AnExpeditionThatEndedWhileAwayLeavesItsEggToHatch()
        {
            // EndExpeditionTime is 1000 s before the server's time (1700000100 being 100 s after
            // it), so the egg waits from the start.
            StartHome("{\"Id\":8,\"Level\":1,\"Expedition\":{\"Id\":1,\"EndExpeditionTime\":1699999000,\"Reward\":{\"UnitId\":1}}}");
            answers["HatchEggR"] = "{\"Success\":true,\"Data\":{\"UnitId\":1}}";
            Block block = Map.GetBlock(5, 12);
            BuildingMenu menu = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>();

            block.Building.GetComponent<BuildingMainComponent>().Select();
            // With the egg waiting, no new expedition is offered.
            Assert.False(menu.expeditionButton.gameObject.activeSelf);
            menu.hatchButton.Click();

            Assert.True(Host.Run(2f, () => block.GetAllUnitsOfSpawnBlock(block).Count == 1));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "HatchEggR");
            Assert.Equal("5 12", request.Data.BaseData["buildingX"] + " " + request.Data.BaseData["buildingY"]);

            // home again: the hatchery is the one of the new scene alone
            GameManager.Instance.LoadManagement();
            Assert.True(Host.Run(10f, StartScenes.HomeStateReached));
            // Only one hatchery is listed, so none from the scene before is kept.
            Assert.Same(Map.GetBlock(5, 12), Assert.Single(Map.BuildingsByCategory[BuildingCategory.Hatchery]));
        }

        [Fact]
        public void APitCollectedSendsCollectPitRAndCollectsUntilTheServersEndTime()
        {
            StartHome();
            // The server's clock, used below to build the pit's start and end times.
            int now = DataManager.Instance.Get<ServerModel>().UTCTime;
            UnitModel units = DataManager.Instance.Get<UnitModel>();
            PitsComponent pit = Map.GetBlock(1, 7).Pit.GetComponent<PitsComponent>();

            pit.GetComponent<BuildingMainComponent>().Select();
            tk2dUIItem collect = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().collectButton;

            // an answer without the pit (the server did not start it) leaves it ready and the worker free
            answers["CollectPitR"] = "{\"Success\":true,\"Data\":{}}";
            collect.Click();
            Assert.True(Host.Run(2f, () => GameSparksServer.Received.Exists(r => r.Service == "CollectPitR")));
            // Half a second lets the empty answer be handled before the state is checked; the
            // result of Host.Run is not needed.
            Host.Run(0.5f);
            Assert.Equal(PitsComponent.CollectingState.Ready, pit.state);
            Assert.Equal(2, units.GetAvailableWorkersCount());

            // the collect deselected the pit: it is selected again
            answers["CollectPitR"] = "{\"Success\":true,\"Data\":{\"Pit\":{\"Id\":1,\"Time\":60,\"StartCollectingTime\":" + now + ",\"EndCollectingTime\":" + (now + 10) + "}}}";
            pit.GetComponent<BuildingMainComponent>().Select();
            collect.Click();
            // The answer's EndCollectingTime is now + 10, though Time is 60; the end time rules,
            // as checked below.
            Assert.True(Host.Run(2f, () => pit.state == PitsComponent.CollectingState.InProgress));
            GameSparksServer.Request request = GameSparksServer.Received.FindLast(r => r.Service == "CollectPitR");
            // Block (1, 7), outside the map's blocks, is sent as it is.
            Assert.Equal("1 7", request.Data.BaseData["buildingX"] + " " + request.Data.BaseData["buildingY"]);
            // The pit takes one of the two workers while it collects.
            Assert.Equal(1, units.GetAvailableWorkersCount());
            // Of the 10 s to the end time, up to 2 s may pass while waiting for the answer, so 8
            // to 10 remain.
            Assert.InRange(pit.remainingCollectTime, 8, 10);

            // the collecting ends at the server's end time and frees the worker
            Assert.True(Host.Run(12f, () => pit.state == PitsComponent.CollectingState.Ready));
            Assert.Equal(2, units.GetAvailableWorkersCount());
            Assert.Equal(0, pit.remainingCollectTime);
        }

        [Fact]
        public void ARubbleRemovedSendsDestroyRubbleRAndLeavesTheBlockAfterItsDestructionTime()
        {
            StartHome();
            answers["DestroyRubbleR"] = "{\"Success\":true}";
            // Block (14, 14) is the map's last block, map (9, 9).
            Block block = Map.GetBlock(14, 14);
            RubbleComponent rubble = block.Rubble.GetComponent<RubbleComponent>();

            rubble.GetComponent<BuildingMainComponent>().Select();
            GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().removeButton.Click();

            Assert.True(Host.Run(2f, () => rubble.state == RubbleComponent.DestructionState.InProgress));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "DestroyRubbleR");
            // Block (14, 14) and rubble id 1 are sent.
            Assert.Equal("14 14 1", request.Data.BaseData["buildingX"] + " " + request.Data.BaseData["buildingY"] + " " + request.Data.BaseData["rubbleId"]);
            // The rubble stays on its block while it is being destroyed.
            Assert.NotNull(block.Rubble);

            // the rubble's DestructionTime is 10 s
            Assert.True(Host.Run(12f, () => block.Rubble == null));
            // The removed rubble's object is left inactive.
            Assert.False(rubble.gameObject.activeSelf);
        }

        [Fact]
        public void ATreasureChestCollectedSendsCollectTreasureChestRAndPaysItsGems()
        {
            StartHome();
            answers["CollectTreasureChestR"] = "{\"Success\":true,\"Data\":{\"Resources\":[45,1200,800,300]}}";
            TreasureChestBehaviour chest = (TreasureChestBehaviour)UnityEngine.Object.FindObjectOfType(typeof(TreasureChestBehaviour));
            // A frame runs before the chest's button is clicked.
            Host.Step();

            chest.button.Click();

            // Diamond is index 0 of the answer's Resources, raised to 45.
            Assert.True(Host.Run(2f, () => DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond) == 45));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "CollectTreasureChestR");
            // This service names its block with blockX and blockY, unlike the buildingX and
            // buildingY of the building services.
            Assert.Equal("14 13", request.Data.BaseData["blockX"] + " " + request.Data.BaseData["blockY"]);
            // The chest shows open right after its answer.
            Assert.True(chest.open.activeSelf);
            // the chest fades out and goes
            Assert.True(Host.Run(4f, () => chest == null));
        }
    }
}
