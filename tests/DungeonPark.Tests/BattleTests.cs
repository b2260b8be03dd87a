using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DungeonPark.Example;
using GameSparks;
using UnityEngine;
using Xunit;

namespace DungeonPark.Tests
{
    // Battles as the game runs them: the home scene started on the items' data (Items/), a PVP battle opened as the
    // visit's attack does (BattleModel.Type, MapId, GameManager.LoadBattle), the opponent's map answered to InitBattleR
    // (its 14 x 14 blocks fill the 20 x 20 dungeon's inner area: map (x, y) is block (x + 3, y + 3); the West enter is
    // block (16, 10), its spawn point block (17, 10)), troops dropped on the spawn point by taps, the items' FSMs as the
    // example builds them.
    public class BattleTests
    {
        /// <summary>
        /// Canned server answers by service name; any other service falls through to the answer
        /// files of the server folder.
        /// </summary>
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();
        /// <summary>
        /// Speed units are 128 to a block: 1280 is ten blocks a second, while a test's "100" is
        /// about 0.78 of a block a second.
        /// </summary>
        private string arrowSpeed = "1280";

        private static BattleModel Battle
        {
            get { return DataManager.Instance.Get<BattleModel>(); }
        }

        private static MapModel Map
        {
            get { return DataManager.Instance.Get<MapModel>(); }
        }

        private static string Data(string name)
        {
            return File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Items", name + ".json"));
        }

        // The opponent's map: corridors everywhere, the buildings given as (id, x, y)
        private static string MapJson(params int[][] buildings)
        {
            List<string> blocks = new List<string>();
            for (int x = 0; x < 14; x++)
            {
                for (int y = 0; y < 14; y++)
                {
                    // Only the building's first block carries it; the game gives it its footprint.
                    // Map (10, 5) is dungeon block (13, 8).
                    int[] building = buildings.FirstOrDefault(b => b[1] == x && b[2] == y);
                    blocks.Add("{\"X\":" + x + ",\"Y\":" + y + ",\"Path\":true" + (building != null ? ",\"Building\":{\"Id\":" + building[0] + ",\"Level\":1}" : "") + "}");
                }
            }
            return "{\"Width\":14,\"Height\":14,\"Workers\":0,\"Blocks\":[" + string.Join(",", blocks) + "]}";
        }

        // The home started, then a PVP battle against the map holding the buildings, with this many swordsmen
        private void StartBattle(int swordsmen, params int[][] buildings)
        {
            Host.Reset();
            GameSparksServer.Reset();
            StartScenes.Register(StartScenes.DefaultServerFolder);
            // the items' game data, its troops walking a block a second and the arrows flying ten blocks a second (or at the test's arrowSpeed)
            answers["GetGameDataR"] = Data("GetGameDataR").Replace("\"Speed\":20,", "\"Speed\":" + arrowSpeed + ",").Replace("\"Speed\":2,", "\"Speed\":128,");
            answers["GetSaveGameR"] = Data("GetSaveGameR");
            // The lootable 300 gold, at index 1, is what the storage test expects looted.
            answers["InitBattleR"] = "{\"Success\":true,\"Data\":{\"AttackerUserId\":\"example-user\",\"TargetUserId\":\"rival\",\"TargetUserName\":\"Rival\","
                + "\"BattleId\":\"battle-1\",\"BattleTime\":180,\"LootableResources\":[0,300,200,0],\"Units\":[{\"Id\":1,\"Count\":" + swordsmen + "}],"
                + "\"Resources\":[40,1150,800,300],\"Map\":" + MapJson(buildings) + "}}";
            answers["StartBattleR"] = answers["UpdateReplayR"] = "{\"Success\":true,\"Data\":{}}";
            // the server's result of a won battle
            answers["EndBattleR"] = "{\"Success\":true,\"Data\":{\"Result\":{\"BattleId\":\"battle-1\",\"IsVictory\":true,\"AttackerEarnedTrophies\":12,"
                + "\"AttackerLootedResources\":[0,300,200,0],\"AttackerUnits\":[],\"DefenserUnits\":[]}}}";
            // The test's answers win over the answer files.
            GameSparksServer.Responder = r => answers.ContainsKey(r.Service) ? answers[r.Service] : GameSparksServer.ReadAnswerFile(r);
            StartScenes.Start();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));

            // The model is reset before Type and MapId are set, so nothing of the home's state
            // rides into the battle.
            Battle.ResetModel();
            Battle.Type = BattleModel.BattleType.PVP;
            Battle.MapId = "rival";
            GameManager.Instance.LoadBattle();
            // FSM is null until the battle scene has loaded; the && keeps the null check first.
            Assert.True(Host.Run(10f, () => DungeonGame.FSM != null && DungeonGame.FSM.ActiveStateName == "BattleGameState"));
        }

        // Taps on the spawn point (or the block given), as the player's finger drops each troop
        private static void DropTroops(int count, int x = 17, int y = 10)
        {
            Camera camera = Camera.main;
            // An orthographic view spans 2 x orthographicSize world units over the screen's
            // height: 768 pixels over a size of 3.84 gives 100 pixels a unit.
            float pixelsPerUnit = Screen.height / (2f * camera.orthographicSize);
            Vector3 offset = (Map.GetBlockPosition(x, y, 1) - camera.transform.position) * pixelsPerUnit;
            for (int i = 0; i < count; i++)
            {
                // The camera sits at the screen's centre, so the block's pixel offset is added to
                // half the screen.
                Input.PointerDown(new Vector3(offset.x + Screen.width / 2f, offset.y + Screen.height / 2f, 0));
                // One frame for the press and one for the release; each tap drops one troop.
                Host.Step();
                Input.PointerUp();
                Host.Step();
            }
        }

        private static List<UnitBehaviour> Troops
        {
            // Copied to a list, so later drops don't change a list already taken.
            get { return DataManager.Instance.Get<UnitModel>().GetUserTroops(Battle.AttackerUserId).ToList(); }
        }

        [Fact]
        public void ATowerDestroysAnAttackingUnitInRange()
        {
            // a tower at blocks (13, 8) to (14, 9), near the spawn point; the stronghold away
            StartBattle(1, new[] { 4, 10, 5 }, new[] { 1, 0, 0 });
            // Block (13, 8) is the tower's first block, from map (10, 5).
            BuildingBehaviour tower = Map.GetBlock(13, 8).Building;

            DropTroops(1);
            UnitBehaviour swordsman = Assert.Single(Troops);
            Assert.True(Host.Run(20f, () => swordsman.State == UnitBehaviour.UnitState.Destroyed));
            // Index 0 is the swordsmen, the only unit type sent in InitBattleR.
            Assert.Equal(1, Battle.BattleResult.AttackerUnitsSet[0].Dead);
            Assert.True(tower.StatsComponent.health > 0);
            // its only troop dead, the attacker has lost
            Assert.Equal(BattleModel.BattleStatus.Loose, Battle.Status);
        }

        [Fact]
        public void AnArrowInFlightWhenItsTroopDiesHitsNoOtherTroop()
        {
            // arrows so slow that the tower shoots again before the last one lands; the tower as above, two swordsmen
            arrowSpeed = "100";
            StartBattle(2, new[] { 4, 10, 5 }, new[] { 1, 0, 0 });
            OffensiveComponent tower = Map.GetBlock(13, 8).Building.OffensiveComponent;
            DropTroops(2);
            List<UnitBehaviour> troops = Troops;
            Assert.True(Host.Run(20f, () => troops.Exists(troop => troop.State == UnitBehaviour.UnitState.Destroyed)));
            UnitBehaviour other = troops.Single(troop => troop.State != UnitBehaviour.UnitState.Destroyed);

            // the tower's first arrow at the other troop takes over a second to reach it; the arrow shot at the dead one hits nobody
            bool shot = false;
            // The handler is added only after the first death, so it sees only later shots; |=
            // keeps shot true once the tower aims at the other troop.
            tower.AttackLaunched += (sender, e) => shot |= tower.Target == other;
            Assert.True(Host.Run(5f, () => shot));
            // Half a second after that shot, the other troop must still be unhurt: neither the
            // slow new arrow nor the one aimed at the dead troop may hit it.
            Assert.False(Host.Run(0.5f, () => other.StatsComponent.health < other.StatsComponent.maxHealth));
        }

        [Fact]
        public void ATapBesideTheSpawnPointDropsTheTroopOnIt()
        {
            StartBattle(1, new[] { 1, 0, 0 });
            // block (19, 7): of the 2 x 2 blocks from it, (19, 8) lies in the spawn point's area, (20, 7) and (20, 8) beyond the dungeon
            DropTroops(1, 19, 7);
            UnitBehaviour swordsman = Assert.Single(Troops);
            Assert.Equal(new[] { 17, 10 }, new[] { swordsman.MapPositionComponent.NodeCoords.X, swordsman.MapPositionComponent.NodeCoords.Y });
        }

        [Fact]
        public void AnAttackerDestroysABuildingAndTheBattleRecordsIt()
        {
            // a gold storage at blocks (13, 9) to (14, 10), beside the spawn point; the stronghold away
            StartBattle(1, new[] { 2, 10, 6 }, new[] { 1, 0, 0 });
            // Block (13, 9), from map (10, 6).
            BuildingBehaviour storage = Map.GetBlock(13, 9).Building;

            DropTroops(1);
            Assert.True(Host.Run(30f, () => storage.State == BuildingBehaviour.BuildingState.Destroyed));
            // the storage's gold is looted, and its destruction is in its record for the replay
            Assert.Equal(300, Battle.BattleResult.AttackerLootedResources[1]);
            Assert.Equal("Destroy", storage.Recording.Last().ActionName);
            // The stronghold still stands, so the battle is neither won nor lost.
            Assert.Equal(BattleModel.BattleStatus.None, Battle.Status);
        }

        [Fact]
        public void TheStrongholdDestroyedWinsTheBattle()
        {
            // the stronghold alone, at blocks (12, 9) to (14, 11), before the spawn point; three swordsmen
            StartBattle(3, new[] { 1, 9, 6 });
            // Block (12, 9), from map (9, 6).
            BuildingBehaviour stronghold = Map.GetBlock(12, 9).Building;

            DropTroops(3);
            Assert.Equal(3, Troops.Count);
            Assert.True(Host.Run(30f, () => DungeonGame.FSM.ActiveStateName == "BattleFinishGameState"));
            Assert.Equal(BuildingBehaviour.BuildingState.Destroyed, stronghold.State);
            Assert.Equal(BattleModel.BattleStatus.Win, Battle.Status);
            // the result sent to the server: a victory with the whole loot; the server's answer (trophies) kept
            GameSparks.Core.GSData result = GameSparksServer.Received.Last(r => r.Service == "EndBattleR").Data.GetObject("result");
            Assert.True(result.GetBoolean("IsVictory"));
            // BaseData holds the array as boxed numbers; Convert.ToInt32 takes whatever numeric
            // type they are.
            Assert.Equal(new[] { 0, 300, 200, 0 }, ((System.Collections.IEnumerable)result.BaseData["AttackerLootedResources"]).Cast<object>().Select(Convert.ToInt32));
            // This 12 comes from the EndBattleR answer, not from the request.
            Assert.Equal(12, Battle.BattleResult.AttackerEarnedTrophies);
        }

        [Fact]
        public void ARecordedBattleIsUploadedAndPlayedBack()
        {
            // the battle of the stronghold, recorded
            StartBattle(3, new[] { 1, 9, 6 });
            DropTroops(3);
            Assert.True(Host.Run(30f, () => DungeonGame.FSM.ActiveStateName == "BattleFinishGameState"));
            GameSparks.Core.GSData sent = GameSparksServer.Received.Last(r => r.Service == "UpdateReplayR").Data;
            Assert.Equal("battle-1", sent.GetString("battleId"));
            GameSparks.Core.GSData replay = sent.GetObject("replay");
            // One recorded action for each troop dropped.
            Assert.Equal(3, ((System.Collections.IEnumerable)replay.BaseData["AttackerUnitActions"]).Cast<object>().Count());

            // back home, the report's replay button: the server answers with the record it was sent
            GameManager.Instance.LoadManagement();
            Assert.True(Host.Run(10f, StartScenes.HomeStateReached));
            // The replay answer is built from the result and record the client sent, so playback
            // runs on what was recorded.
            answers["BattleReplayR"] = "{\"Success\":true,\"Data\":{\"AttackerUserId\":\"example-user\",\"TargetUserId\":\"rival\",\"TargetUserName\":\"Rival\","
                + "\"LootableResources\":[0,300,200,0],\"Units\":[{\"Id\":1,\"Count\":3}],\"Map\":" + MapJson(new[] { 1, 9, 6 })
                + ",\"Result\":" + GameSparksServer.Received.Last(r => r.Service == "EndBattleR").Data.GetObject("result").JSON + ",\"Replay\":" + replay.JSON + "}}";
            // Counted now and compared after the replay, so any EndBattleR the replay sends shows.
            int endBattles = GameSparksServer.Received.Count(r => r.Service == "EndBattleR");
            Battle.ResetModel();
            Battle.BattleResult.BattleId = "battle-1";
            Battle.Type = BattleModel.BattleType.Replay;
            GameManager.Instance.LoadBattle();

            // the troops come in and hit the stronghold as they did, the replay ends in the victory; no result is sent again
            Assert.True(Host.Run(10f, () => DungeonGame.FSM != null && DungeonGame.FSM.ActiveStateName == "BattleGameState"));
            // Looked up once the replay's battle state is active, so that it is the replayed map's
            // stronghold.
            BuildingBehaviour stronghold = Map.GetBlock(12, 9).Building;
            Assert.True(Host.Run(30f, () => Battle.Status == BattleModel.BattleStatus.Win));
            Assert.Equal(3, Troops.Count);
            // the recorded hits played on the stronghold (in a replay the troops' own hits do no damage)
            Assert.True(stronghold.StatsComponent.health < stronghold.StatsComponent.maxHealth);
            Assert.True(Host.Run(5f, () => DungeonGame.FSM.ActiveStateName == "BattleFinishGameState"));
            Assert.Equal(BuildingBehaviour.BuildingState.Destroyed, stronghold.State);
            Assert.Equal(endBattles, GameSparksServer.Received.Count(r => r.Service == "EndBattleR"));
            // the finished replay closes itself and the game goes back home
            Assert.True(Host.Run(10f, StartScenes.HomeStateReached));
        }
    }
}
