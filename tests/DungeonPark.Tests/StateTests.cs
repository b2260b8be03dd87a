/*
 * Drives the home state machine and the battle modes through simulated pointer input, then checks
 * both the models and the requests sent to a scripted GameSparks server. StartHome answers each
 * request from the test's own answers first, then from the Items files, then from the example's
 * answer files, and finally with an empty success. Taps are turned from map blocks into screen
 * pixels through the main camera. Sent and Number read back the last request of a service, so
 * assertions can compare ids and coordinates. The tests cover building, moving, adding corridor
 * blocks, PVE battles with retreat and revive, visits and a barbarian challenge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.UI;
using DG.UI.ResultScreen;
using DungeonPark.Example;
using GameSparks;
using GameSparks.Core;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace DungeonPark.Tests
{
    public class StateTests
    {
        /// <summary>
        /// Empty success, the last fallback, so a service without any answer file still succeeds.
        /// </summary>
        private const string Ok = "{\"Success\": true, \"Data\": {}}";

        // The game started to its home state, on the items' dungeon (Items/: map (x, y) is block (x + 5, y + 5)); the server
        // answers the given services, the others from the example's files
        private static void StartHome(Func<GameSparksServer.Request, string> answers = null)
        {
            Host.Reset();
            GameSparksServer.Reset();
            StartScenes.Register(StartScenes.DefaultServerFolder);
            // Each stage returns null to pass the request on through the ?? chain, so a test
            // overrides only what it needs.
            GameSparksServer.Responder = request => (answers != null ? answers(request) : null) ?? ItemData(request.Service)
                ?? GameSparksServer.ReadAnswerFile(request) ?? Ok;
            StartScenes.Start();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
        }

        private static string ItemData(string service)
        {
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, "Items", service + ".json");
            // Only Get* services are read from Items; for the others it returns null, so actions
            // such as SetBuildingR fall through to the later answers. The file is the service name
            // plus .json.
            return service.StartsWith("Get") && File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static T Active<T>() where T : FsmStateAction
        {
            // Single throws unless the active state holds exactly one action of that type, so a
            // test fails at once if the state machine is somewhere else.
            return DungeonGame.FSM.Fsm.ActiveState.Actions.OfType<T>().Single();
        }

        private static MapModel Map
        {
            get { return DataManager.Instance.Get<MapModel>(); }
        }

        private static GSData Sent(string service)
        {
            // The latest request of that service; Last throws if the service was never sent.
            return GameSparksServer.Received.Last(request => request.Service == service).Data;
        }

        private static int Number(GSData data, string key)
        {
            // Converts whatever numeric type the data holds for that key into an int.
            return Convert.ToInt32(data.BaseData[key]);
        }

        // A tap of the pointer on a map block, as the player's finger
        private static void Tap(int x, int y)
        {
            Touch(x, y, x, y);
        }

        // A touch on a block, dragged to another block, then released
        private static void Touch(int x, int y, int toX, int toY)
        {
            // A step after each pointer phase puts down, move and up in separate frames, and the
            // 0.2 s after release lets the touch be handled before the next assertion.
            Input.PointerDown(ScreenPoint(x, y));
            Host.Step();
            Input.PointerMove(ScreenPoint(toX, toY));
            Host.Step();
            Input.PointerUp();
            Host.Run(0.2f);
        }

        private static Vector3 ScreenPoint(int x, int y)
        {
            Camera camera = Camera.main;
            // An orthographic camera shows 2 * orthographicSize world units across the screen
            // height. Example: a height of 600 and a size of 5 give 60 pixels per unit, so a block
            // 1 unit right of the camera lands 60 pixels right of the screen centre.
            float pixelsPerUnit = Screen.height / (2f * camera.orthographicSize);
            Vector3 offset = (Map.GetBlockPosition(x, y, 1) - camera.transform.position) * pixelsPerUnit;
            return new Vector3(offset.x + Screen.width / 2f, offset.y + Screen.height / 2f, 0);
        }

        [Fact]
        public void ABuildingConfirmedFromTheShopIsSentAndBuilt()
        {
            // The building request answers with new resources.
            StartHome(request => request.Service == "SetBuildingR" ? "{\"Success\": true, \"Data\": {\"Resources\": [40, 1000, 800, 300]}}" : null);
            int buildings = Map.BuildingsByCategory[BuildingCategory.None].Count;

            // The shop's selection is set directly, then the event the shop button would send
            // moves the state machine into the build state.
            BuildState.selectedBuildingId = 2;
            DungeonGame.FSM.SendEvent("OnShopBuildingButtonClicked");
            Host.Step();
            Active<BuildState>().confirmButton.Click();
            // Built, then selected to be moved
            Assert.True(Host.Run(2f, () => DungeonGame.FSM.ActiveStateName == "EditState"));
            GSData sent = Sent("SetBuildingR");
            Assert.Equal(2, Number(sent, "buildingId"));
            Tap(14, 5);
            Assert.True(StartScenes.HomeStateReached());
            // The block is looked up from the coordinates the request carried, so the check
            // doesn't depend on where the build state placed the building.
            Block block = Map.GetBlock(Number(sent, "buildingX"), Number(sent, "buildingY"));
            Assert.Equal(2, block.Building.BuildingData.id);
            Assert.Equal(buildings + 1, Map.BuildingsByCategory[BuildingCategory.None].Count);
            // The new building stays selected as the edit state's block.
            Assert.Equal(new[] { block.Coords.X, block.Coords.Y }, new[] { EditState.selectedBlockX, EditState.selectedBlockY });
        }

        [Fact]
        public void ABuildingTappedIsDraggedAndMovedOnLeaving()
        {
            StartHome();
            // Held before the move so its emptying can be checked afterwards.
            Block storage = Map.GetBlock(9, 9);

            Tap(9, 9);
            Assert.Equal("EditState", DungeonGame.FSM.ActiveStateName);
            // Drags the building from (9, 9) to (5, 12); the tap at (14, 5) then leaves the edit
            // state, which sends the move.
            Touch(9, 9, 5, 12);
            Tap(14, 5);

            Assert.True(StartScenes.HomeStateReached());
            GSData sent = Sent("MoveBuildingR");
            Assert.Equal(new[] { 9, 9, 5, 12, 2 }, new[] { "fromBuildingX", "fromBuildingY", "toBuildingX", "toBuildingY", "buildingId" }.Select(key => Number(sent, key)));
            Assert.Null(storage.Building);
            Assert.Equal(2, Map.GetBlock(5, 12).Building.BuildingData.id);
        }

        [Fact]
        public void ACorridorBlockAddedInEditModeIsSentOnConfirm()
        {
            StartHome();

            DungeonGame.FSM.SendEvent("OnEditButtonClicked");
            // a block offered to be added: empty, beside the corridors
            Block added = Enumerable.Range(3, 14).SelectMany(x => Enumerable.Range(3, 14).Select(y => Map.GetBlock(x, y)))
                .First(b => b.State == Block.BlockState.Simulated);
            Tap(added.Coords.X, added.Coords.Y);
            Active<EditState2>().confirmButton.Click();
            Host.Step();

            Assert.True(StartScenes.HomeStateReached());
            Assert.Equal(Block.BlockState.Activated, added.State);
            // The request's blocks list must hold exactly one Key/Value pair: the key holds the
            // block's X and Y, and a true value marks it added.
            GSData block = new GSData((IDictionary<string, object>)((IList<object>)Sent("SetBlocksR").BaseData["blocks"]).Single());
            Assert.Equal(new[] { added.Coords.X, added.Coords.Y }, new[] { Number(block.GetObject("Key"), "X"), Number(block.GetObject("Key"), "Y") });
            Assert.True(block.GetBoolean("Value"));
        }

        // The items' dungeon (or the save given) as a map to fight on, the attacker's troops and the other data that the service names
        private static string BattleAnswer(object data, JObject save = null)
        {
            JObject answer = JObject.FromObject(data);
            // The save's Data.Map is copied into the answer, so the battle is fought on the same
            // dungeon; a modified save can be given instead.
            answer["Map"] = (save ?? JObject.Parse(ItemData("GetSaveGameR")))["Data"]["Map"];
            return new JObject { ["Success"] = true, ["Data"] = answer }.ToString();
        }

        private static void StartBattle(BattleModel.BattleType type, Func<GameSparksServer.Request, string> answers)
        {
            StartHome(answers);
            BattleModel battleModel = DataManager.Instance.Get<BattleModel>();
            // The model is reset, then given the type and map "1" before the event.
            battleModel.ResetModel();
            battleModel.Type = type;
            battleModel.MapId = "1";
            // a short battle
            DataManager.Instance.Get<ConfigModel>().GameConfig.BattleTime = 10;
            // as the battle panel, the HUD and the camps choose a battle
            DungeonGame.FSM.SendEvent(BattleState.OnBattleMenuButtonClicked);
        }

        private static bool RunUntilState(string state, float seconds)
        {
            // Checks before each half-second step, so a state already active returns at once. For
            // 5 s that is at most 10 checks; the null check lets it wait while no state machine
            // exists.
            for (float time = 0; time < seconds; time += 0.5f)
            {
                if (DungeonGame.FSM != null && DungeonGame.FSM.ActiveStateName == state)
                {
                    return true;
                }
                Host.Step(0.5f);
            }
            return false;
        }

        [Fact]
        public void APveBattleSpawnsWhereTappedAndRetreatsWhenTimeRunsOut()
        {
            // Three troops of unit 1 to attack with; EndBattleR reports nothing looted.
            StartBattle(BattleModel.BattleType.PVE, request => request.Service == "InitBattleR" ? BattleAnswer(new
            {
                AttackerUserId = "example-user", TargetUserId = "pve-1", BattleId = "battle-1", LootableResources = new[] { 0, 100, 100, 100 },
                Units = new[] { new { Id = 1, Count = 3 } }, Resources = new[] { 40, 1200, 800, 300 }
            }) : request.Service == "EndBattleR" ? "{\"Success\": true, \"Data\": {\"Result\": {\"BattleId\": \"battle-1\", \"AttackerLootedResources\": [0, 0, 0, 0]}}}" : null);

            Assert.True(RunUntilState("BattleGameState", 5f));
            GSData sent = Sent("InitBattleR");
            Assert.Equal(new[] { "PVE", "1" }, new[] { sent.GetString("battleType"), sent.GetString("mapId") });

            // The first spawn point found over blocks 0 to 19 on both axes.
            Block spawnPoint = Enumerable.Range(0, 20).SelectMany(x => Enumerable.Range(0, 20).Select(y => Map.GetBlock(x, y))).First(b => b.IsSpawnPoint);
            Tap(spawnPoint.Coords.X, spawnPoint.Coords.Y);
            // One tap places exactly one of the three troops, on the tapped block, and the battle
            // start has been sent by then.
            UnitBehaviour unit = Assert.Single(DataManager.Instance.Get<UnitModel>().GetUserUnits("example-user"));
            Assert.Equal(new[] { spawnPoint.Coords.X, spawnPoint.Coords.Y }, new[] { unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y });
            Assert.Contains("StartBattleR", GameSparksServer.Received.Select(request => request.Service));

            // when the time runs out the troop retreats to the exit, which ends the battle, lost, on the result screen
            Assert.True(RunUntilState("BattleFinishGameState", DataManager.Instance.Get<ConfigModel>().GameConfig.BattleTime + 5));
            BattleModel battle = DataManager.Instance.Get<BattleModel>();
            // The single troop set recorded one retreat, and the battle is lost; the 5 s run lets
            // the result screen show its done button.
            Assert.Equal(1, battle.BattleResult.AttackerUnitsSet.Single().Retreated);
            Assert.Equal(BattleModel.BattleStatus.Loose, battle.Status);
            Host.Run(5f);
            ResultScreenBehaviour result = (ResultScreenBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ResultScreenBehaviour));
            Assert.True(result.donebutton.gameObject.activeInHierarchy);
        }

        [Fact]
        public void APveBattleWithCasualtiesIsRevivedOnceThenGoesOnFree()
        {
            // a player with less gold than a PVP scout costs, whose only troop the tower kills (troops walking two blocks a
            // second, arrows flying twenty)
            StartBattle(BattleModel.BattleType.PVE, request => request.Service == "InitBattleR" ? BattleAnswer(new
            {
                AttackerUserId = "example-user", TargetUserId = "pve-1", BattleId = "battle-1", LootableResources = new[] { 0, 100, 100, 100 },
                Units = new[] { new { Id = 1, Count = 1 } }, Resources = new[] { 40, 10, 800, 300 }
            }) : request.Service == "GetGameDataR" ? ItemData("GetGameDataR").Replace("\"Speed\":20,", "\"Speed\":1280,").Replace("\"Speed\":2,", "\"Speed\":128,")
            : request.Service == "AfterBattleR" ? "{\"Success\": true, \"Data\": {\"NextPVE\": \"2\"}}" : null);
            Assert.True(RunUntilState("BattleGameState", 5f));
            Block spawnPoint = Enumerable.Range(0, 20).SelectMany(x => Enumerable.Range(0, 20).Select(y => Map.GetBlock(x, y))).First(b => b.IsSpawnPoint);
            Tap(spawnPoint.Coords.X, spawnPoint.Coords.Y);
            Assert.True(RunUntilState("BattleFinishGameState", 10f));
            Host.Run(5f);
            ResultScreenBehaviour result = (ResultScreenBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ResultScreenBehaviour));

            // the revive tapped twice before the server answers is sent once
            result.reviveNextButton.Click();
            result.reviveNextButton.Click();
            Host.Run(1f);
            // Only one AfterBattleR request despite the two clicks.
            Assert.Single(GameSparksServer.Received, request => request.Service == "AfterBattleR");

            // then the next battle is free
            result.nextButton.Click();
            // No popup appears despite the 10 gold, and AfterBattleR's NextPVE "2" becomes the map
            // of the next InitBattleR.
            Assert.Null(PopupManager.Instance.CurrentPopup);
            Assert.True(Host.Run(5f, () => Sent("InitBattleR").GetString("mapId") == "2"));
        }

        [Fact]
        public void ALikeOnAVisitIsSent()
        {
            StartBattle(BattleModel.BattleType.Visit, request => request.Service == "VisitAFriendR" ? BattleAnswer(new
            {
                AttackerUserId = "example-user", TargetUserId = "friend-1", TargetUserName = "Friend", TargetUserLikes = 4
            }) : null);
            Assert.True(RunUntilState("VisitGameState", 5f));
            // The visit request carries the map id set by StartBattle as friendId.
            Assert.Equal("1", Sent("VisitAFriendR").GetString("friendId"));

            VisitGameState visit = Active<VisitGameState>();
            visit.likeButton.Click();
            Host.Step();

            // The like goes to the answer's TargetUserId, the shown count goes from 4 to 5, and
            // the button is disabled after one like.
            Assert.Equal("friend-1", Sent("LikeAUserR").GetString("toPlayerId"));
            Assert.Equal("5", visit.likes.text);
            Assert.False(visit.likeButton.enabled);
        }

        [Fact]
        public void ABarbarianChallengeSpawnsBarbariansAndEndsWithTheTime()
        {
            // the items' dungeon with a barbarian camp at map (7, -4): blocks (12, 1) to (16, 5), beside the house; troops walking
            // two blocks a second
            JObject save = JObject.Parse(ItemData("GetSaveGameR"));
            ((JArray)save["Data"]["Map"]["Blocks"]).Add(JObject.Parse("{\"X\": 7, \"Y\": -4, \"Barbarian\": {\"Reward\": [10, 0, 0, 0], \"Level\": 1}}"));
            StartHome(request => request.Service == "GetSaveGameR" ? save.ToString()
                : request.Service == "GetGameDataR" ? ItemData("GetGameDataR").Replace("\"Speed\":2,", "\"Speed\":128,")
                : request.Service == "StartBarbarianChallengeR" ? BattleAnswer(new
                {
                    ChallengeId = "challenge-1", Level = 1, Reward = new[] { 10, 0, 0, 0 }, AttackerUserId = "barbarians", TargetUserId = "example-user",
                    Troops = new[] { new { Id = 1, Count = 4 } }
                }, save) : null);
            // Set after the start, on the config loaded from the game data.
            DataManager.Instance.Get<ConfigModel>().GameConfig.BattleTime = 10;

            // the camp's challenge button, then the popup's attack button
            Tap(12, 1);
            // The building menu is found by its object name after the tap on the camp's block.
            GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().challengeButton.Click();
            Host.Step();
            ((BarbarianContentBehaviour)UnityEngine.Object.FindObjectOfType(typeof(BarbarianContentBehaviour))).AttackButton.Click();

            Assert.True(RunUntilState("AutoAttackGameState", 5f));
            // The challenge request carries the tapped block (12, 1).
            Assert.Equal(new[] { 12, 1 }, new[] { "blockX", "blockY" }.Select(key => Number(Sent("StartBarbarianChallengeR"), key)));
            UnitModel units = DataManager.Instance.Get<UnitModel>();
            // half of them at once, beside the camp, the others later
            Assert.Equal(2, units.GetUserUnits("barbarians").Count);
            // the workers stand about the house at random: both in the first barbarian's way
            foreach (UnitBehaviour worker in units.Workers)
            {
                // Both the transform and the node coordinates are moved, so the drawn position and
                // the map position agree.
                worker.transform.position = units.GetUserUnits("barbarians")[0].transform.position;
                worker.MapPositionComponent.NodeCoords = units.GetUserUnits("barbarians")[0].MapPositionComponent.NodeCoords;
            }
            Host.Run(4f);
            // More barbarians have appeared within 4 s.
            Assert.True(units.GetUserUnits("barbarians").Count > 2);
            // those of the camp hit the house beside it, after the workers they meet
            BuildingBehaviour house = Map.GetBlock(9, 5).Building;
            Assert.True(Host.Run(5f, () => house.StatsComponent.health < house.StatsComponent.maxHealth));
            // the workers they killed are gone from all the units too
            Assert.True(Host.Run(5f, () => units.Workers.Count < 2));
            // The killed workers are gone from both the Workers list and the full unit list, so
            // the two counts match.
            Assert.Equal(units.Workers.Count, units.Units.OfType<DG.Gameplay.Items.Units.WorkerBehaviour>().Count());

            // 11 s is more than the 10 s battle time; one more step lets the challenge's end be
            // sent.
            Assert.True(RunUntilState("BattleFinishGameState", 11f));
            Host.Step();
            Assert.Equal("challenge-1", Sent("EndBarbarianChallengeR").GetString("challengeId"));
        }
    }
}
