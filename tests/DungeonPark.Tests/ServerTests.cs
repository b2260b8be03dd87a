/*
 * Checks each server command end to end. The command is built the way the game builds it, Answer
 * or Fail stores the JSON for its service, and Run executes it and steps frames until Completed.
 * The test then compares the request GameSparksServer received and the models the answer changed.
 * Answers are kept per service in the answers dictionary that the constructor hands to
 * GameSparksServer.Responder, and LoadUser first registers the models and loads a player from the
 * save game below. xUnit builds a new instance for every test and calls Dispose after it, so host,
 * server and language are reset around each test.
 */
using System.Collections.Generic;
using DG;
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.Stats;
using DG.VO;
using DungeonPark.Example;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using Zenrorel.Commands;
using Zenrorel.IO;
using Zenrorel.Net;

namespace DungeonPark.Tests
{
    // The game's server calls: each command built as its caller builds it, frames stepped,
    // the answer given through the server stand-in, then the request the server received and what the command did with the answer.
    public class ServerTests : System.IDisposable
    {
        /// <summary>
        /// Written with single quotes for Answer to convert. Resources are [gems, gold, food,
        /// mana], and quest 4 carries the reward that the shield and quest test claims.
        /// </summary>
        private const string SaveGame = "{'UserId':'u1','DisplayName':'Keeper','Resources':[10,100,100,100],'MaxResources':[0,1000,1000,1000],"
            + "'Trophies':50,'Map':{'Workers':1},'Offers':[],'DefenseReports':[],'PVEs':[],"
            + "'Quests':[{'id':4,'ResourcesReward':[5,20,0,0]},{'id':6,'ResourcesReward':[0,0,0,0]}]}";

        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public ServerTests()
        {
            Host.Reset();
            GameSparksServer.Reset();
            Language.SwitchLanguage(LanguageCode.EN);
            GameSparksServer.Responder = r => answers.ContainsKey(r.Service) ? answers[r.Service] : null;
        }

        // Texts are read again from each test's own assets: a language file registered here does not outlive its test.
        public void Dispose()
        {
            Language.SwitchLanguage(LanguageCode.EN);
        }

        // The service answers Success with this data (JSON written with single quotes); a service not answered has no answer.
        private void Answer(string service, string data)
        {
            // Every single quote becomes a double quote, so text inside the data cannot hold an
            // apostrophe. For example, Answer("LogR", "{}") stores {"Success":true,"Data":{}}.
            answers[service] = ("{'Success':true,'Data':" + data + "}").Replace('\'', '"');
        }

        private void Fail(string service, string message)
        {
            // The message is inserted unescaped, so it must not contain a double quote or a
            // backslash.
            answers[service] = "{\"Success\":false,\"Message\":\"" + message + "\"}";
        }

        // Runs the command until it completes; gives the request the server received for it.
        private static GameSparksServer.Request Run(ICommand command)
        {
            bool completed = false;
            // Subscribed before Execute, so a completion raised inside Execute is not missed.
            command.Completed += (s, e) => completed = true;
            command.Execute();
            Assert.True(Host.Run(2f, () => completed));
            // Returns the most recent request received. A command that sent nothing would hand
            // back an earlier command's request, or throw on an empty list.
            return GameSparksServer.Received[GameSparksServer.Received.Count - 1];
        }

        private static void AssertSent(GameSparksServer.Request request, string service, string json)
        {
            Assert.Equal(service, request.Service);
            // The comparison is on the exact JSON text, so field order and the 1 or 0 form of
            // flags both count.
            Assert.Equal(json.Replace('\'', '"'), request.Data.JSON);
        }

        private static T Model<T>() where T : BaseModel
        {
            return DataManager.Instance.Get<T>();
        }

        // The models as GameManager registers them, and the user of the save game above.
        private UserModel LoadUser()
        {
            // Init comes first, so the save game answer lands in models that GameManager has
            // registered.
            GameManager.Instance.Init();
            Answer("GetSaveGameR", SaveGame);
            Run(new GetSaveGameCommand());
            return Model<UserModel>();
        }

        [Fact]
        public void StreamedPayloadLongerThanOnePacketReachesTheServerWhole()
        {
            // 100000 characters plus a quote, a backslash and a newline: longer than one packet,
            // and holding characters that JSON must escape.
            string text = new string('x', 100000) + "\"\\\n";
            CommandResponse result = null;
            Answer("LogR", "{'Logged':[1,2]}");
            var command = new ServerRequestStreamCommand<GameSparksServerRequest, ServerDataJSONSerializer>("LogR", r => result = r, null);
            command.AddStringData("message", text).AddNumberData("type", 4).Execute();

            // Execute alone sends nothing; the request goes out only as frames are stepped.
            Assert.Empty(GameSparksServer.Received);
            Assert.True(Host.Run(1f, () => result != null));
            var request = Assert.Single(GameSparksServer.Received);
            Assert.Equal("LogR", request.Service);
            // The request arrives as two packets and is joined back whole, escapes included.
            Assert.Equal(2, request.Packets);
            Assert.Equal(text, request.Data.GetString("message"));
            // The number added with AddNumberData reads back as a long.
            Assert.Equal(4L, request.Data.BaseData["type"]);
            // OriginalData holds only the Data part of the answer, without the Success envelope.
            Assert.Equal("{\"Logged\":[1,2]}", result.OriginalData);
        }

        // On the start path (the example's scenes, answered from example/server) the device authentication fills
        // the server model and lets the start go on; the loading scene's first command keeps the game config
        // (its save game and game data: ModelTests).
        [Fact]
        public void StartPathAuthenticatesTheDeviceThenKeepsTheGameConfig()
        {
            // Answers come from files here, not from the answers dictionary.
            GameSparksServer.Responder = GameSparksServer.ReadAnswerFile;
            StartScenes.Register(StartScenes.DefaultServerFolder);
            StartScenes.Start();
            // The start path runs across frames, so the test steps up to 10f until the game data
            // request shows it got that far.
            Assert.True(Host.Run(10f, () => GameSparksServer.Received.Exists(r => r.Service == "GetGameDataR")));

            var request = GameSparksServer.Received[0];
            Assert.Equal("DeviceAuthenticationRequest", request.Service);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, request.Data.GetString("deviceId"));
            Assert.Equal("ANDROID", request.Data.GetString("deviceOS"));
            GSData scriptData = request.Data.GetObject("scriptData");
            Assert.Equal(VersionNumber.Number, scriptData.GetString("GameVersion"));
            // The script data's DeviceInfos object carries 32 fields.
            Assert.Equal(32, scriptData.GetObject("DeviceInfos").BaseData.Count);
            ServerModel server = Model<ServerModel>();
            Assert.Equal("PROD", server.Type);
            Assert.Equal(1700000000, server.UTCTime);
            Assert.True(GameManager.Instance.AuthSucess);
            Assert.Equal("example-device", GameManager.Instance.DeviceId);
            // The game config is the second request, sent with empty data.
            AssertSent(GameSparksServer.Received[1], "GetGameConfigR", "{}");
            Assert.Equal(new[] { 50, 1000, 1000, 500 }, Model<ConfigModel>().GameConfig.InitialResources);
        }

        // A player already connected is told so; no answer shows the maintenance box (its button and the other boxes: StartTests).
        [Fact]
        public void DeviceAuthenticationTellsAConnectedPlayerOrShowsMaintenance()
        {
            GameManager.Instance.Init();
            Answer("DeviceAuthenticationRequest", "{'IsAlreadyConnected':true}");
            Run(new DeviceAuthenticationCommand("d1", "ANDROID", r => { }, null));
            Assert.False(GameManager.Instance.AuthSucess);
            // Besides AuthSucess, GS.Available is expected false after an already-connected
            // answer.
            Assert.False(GS.Available);
            Assert.Equal("WF_OS_CONNECTION_6", AndroidMessage.Last.title);

            // With the answers cleared, the request gets no answer, which must show maintenance
            // without calling the success callback.
            answers.Clear();
            Run(new DeviceAuthenticationCommand("d1", "ANDROID", r => Assert.Fail("success"), null));
            Assert.Equal("WF_OS_MAINTENANCE_1", AndroidMessage.Last.title);
        }

        // Data added to the command goes with the device authentication request, beside the device's own fields.
        [Fact]
        public void DeviceAuthenticationSendsTheDataAddedToTheCommand()
        {
            GameManager.Instance.Init();
            Answer("DeviceAuthenticationRequest", "{}");
            // AddStringData returns the command, so it can be chained straight into Run.
            GSData sent = Run(new DeviceAuthenticationCommand("d1", "ANDROID", r => { }, null).AddStringData("displayName", "Keeper")).Data;
            Assert.Equal("Keeper", sent.GetString("displayName"));
            Assert.Equal("d1", sent.GetString("deviceId"));
        }

        // Commands whose answer holds the player's resources [gems, gold, food, mana].
        [Fact]
        public void BuildingResourceTroopExpeditionHouseAndRateAnswersSetTheResources()
        {
            UserModel user = LoadUser();
            int resumed = 0;
            Model<GameModel>().ResumeCollect += (s, e) => resumed++;
            var collect = new CollectResourcesCommand(1);
            int expeditionUnit = 0;
            // The result callback reads the expedition reward from the raw answer, the way its
            // caller does.
            var expedition = new StartExpeditionCommand(3, 4, 2, false,
                r => expeditionUnit = StringSerializationAPI.Deserialize<StartExpeditionResult>(r.OriginalData).Expedition.Reward.UnitId);
            // Each case pairs a command with its service and the exact data it must send. Flags go
            // as 1 or 0, so SetBuildingCommand(7, 3, 4, true) sends convertMissingResources 1.
            var cases = new (ICommand Command, string Service, string Sent)[]
            {
                (new SetBuildingCommand(7, 3, 4, true), "SetBuildingR", "{'buildingId':7,'buildingX':3,'buildingY':4,'convertMissingResources':1}"),
                (new BuildingUpgradeCommand(3, 4, true, false), "BuildingUpgradeR", "{'buildingX':3,'buildingY':4,'instant':1,'convertMissingResources':0}"),
                (collect, "CollectResourcesR", "{'resourceId':1}"),
                (new CollectTreasureChestCommand(5, 6), "CollectTreasureChestR", "{'blockX':5,'blockY':6}"),
                (new UpgradeTroopCommand(7, false), "UpgradeTroopR", "{'unitId':7,'convertMissingResources':0}"),
                (expedition, "StartExpeditionR", "{'buildingX':3,'buildingY':4,'expeditionId':2,'convertMissingResources':0}"),
                (new ClaimHouseCommand(2), "ClaimHouseR", "{'houseId':2}"),
                (new RateCommand(), "RateGameR", "{}"),
            };
            int gold = 200;
            foreach (var c in cases)
            {
                // Every case gets the same answer shape, but gold rises by 100 per case (200, 300,
                // up to 900), so each gold check shows that this very command applied its answer's
                // Resources.
                Answer(c.Service, "{'Resources':[1," + gold + ",300,400],'CollectedResources':50,'Expedition':{'Reward':{'UnitId':9}}}");
                AssertSent(Run(c.Command), c.Service, c.Sent);
                Assert.Equal(gold, user.GetResource(Resource.Gold));
                gold += 100;
            }
            // Diamonds end at 1, the value every answer carried.
            Assert.Equal(1, user.GetResource(Resource.Diamond));
            // Exactly one of the eight commands raised ResumeCollect.
            Assert.Equal(1, resumed);
            Assert.Equal(50, collect.response.CollectedResources);
            Assert.Equal(9, expeditionUnit);
        }

        // A PVE battle is set up from the server's battle, its result is updated at the end, and the next PVE follows.
        [Fact]
        public void BattleIsSetUpEndedAndFollowedByTheNextPve()
        {
            // The registered language text formats the PVE subtitle with the map id, and that
            // subtitle becomes the target's name.
            Host.RegisterAsset("Languages/EN", new TextAsset("WF_PVE_SUBTITLE=Dungeon {0}"));
            UserModel user = LoadUser();
            BattleModel battle = Model<BattleModel>();
            battle.Type = BattleModel.BattleType.PVE;
            battle.MapId = "12";
            Answer("InitBattleR", "{'AttackerUserId':'u1','TargetUserId':'t1','TargetUserName':'Bob','TargetUserTrophies':70,'BattleId':'b1',"
                + "'BattleTime':99,'LootableResources':[0,50,60,0],'Units':[{'Id':7,'Count':5}],'Resources':[10,80,100,100],'Map':{'Width':10}}");
            // new int[0] is the empty house list, sent as houseIds [].
            var request = Run(new InitBattleCommand(battle.Type, battle.MapId, new int[0], battle.byPass, r => { }, null));

            AssertSent(request, "InitBattleR", "{'battleType':'PVE','mapId':'12','houseIds':[],'convertMissingResources':0}");
            // The answer names the target Bob, but a PVE target takes the subtitle built from map
            // id 12 instead.
            Assert.Equal("Dungeon 12", battle.TargetUserName);
            // The answer holds no house id, so it stays 0.
            Assert.Equal(0, battle.TargetUserHouseId);
            Assert.Equal(10, battle.Map.Width);
            Assert.Equal(5, battle.Units[7]);
            Assert.Equal("b1", battle.BattleResult.BattleId);
            // The attacker name comes from the loaded player, not from the answer.
            Assert.Equal("Keeper", battle.BattleResult.AttackerName);
            Assert.Equal(70, battle.BattleResult.DefenderTrophies);
            // Gold 80 is the answer's Resources value, which replaces the save game's 100.
            Assert.Equal(80, user.GetResource(Resource.Gold));

            // Stands for the units spent in the battle, which EndBattleCommand sends as
            // AttackerUnits.
            battle.BattleResult.AttackerUnitsSet.Add(new BattleResultUnit { Id = 7, Count = 5, Dead = 2 });
            Answer("EndBattleR", "{'Result':{'BattleId':'b1','IsVictory':true,'AttackerEarnedTrophies':12}}");
            request = Run(new EndBattleCommand(battle.BattleResult.BattleId, battle.BattleResult));
            Assert.Equal("b1", request.Data.GetString("battleId"));
            // Fields not set on the unit, Spawned and Retreated, go as 0.
            Assert.Equal("[{'Id':7,'Count':5,'Spawned':0,'Dead':2,'Retreated':0}]".Replace('\'', '"'),
                Newtonsoft.Json.JsonConvert.SerializeObject(request.Data.GetObject("result").BaseData["AttackerUnits"]));
            Assert.Equal(12, battle.BattleResult.AttackerEarnedTrophies);
            // The answer's result carries trophies but no units, and the local unit set keeps its
            // dead count.
            Assert.Equal(2, battle.BattleResult.AttackerUnitsSet[0].Dead);

            Answer("AfterBattleR", "{'NextPVE':'13'}");
            AssertSent(Run(new AfterBattleCommand("b1")), "AfterBattleR", "{'battleId':'b1'}");
            // NextPVE becomes the battle's map id, and the unit counts are cleared for the next
            // battle.
            Assert.Equal("13", battle.MapId);
            Assert.Empty(battle.Units);
        }

        // A barbarian challenge sets up an auto attack on the camp's block.
        [Fact]
        public void BarbarianChallengeSetsUpTheBattle()
        {
            LoadUser();
            BattleModel battle = Model<BattleModel>();
            Answer("StartBarbarianChallengeR", "{'ChallengeId':'c1','Level':3,'Reward':[0,40,0,0],'AttackerUserId':'u1','TargetUserId':'barbarians',"
                + "'TargetUserName':'Barbarians','Troops':[{'Id':7,'Count':4}],'Map':{'Width':6}}");
            // The command's block coordinates are what the battle keeps as BarbarianCoords; the
            // answer does not hold them.
            AssertSent(Run(new StartBarbarianChallengeCommand(2, 3, r => { }, null)), "StartBarbarianChallengeR", "{'blockX':2,'blockY':3}");

            Assert.Equal(2, battle.BarbarianCoords.X);
            Assert.Equal(3, battle.BarbarianCoords.Y);
            Assert.Equal("c1", battle.BattleResult.BattleId);
            Assert.Equal(3, battle.ChallengeLevel);
            // Reward is indexed like the resources, so index 1 is gold.
            Assert.Equal(40, battle.ChallengeReward[1]);
            Assert.Equal("Barbarians", battle.TargetUserName);
            Assert.Equal(6, battle.Map.Width);
            Assert.Equal(4, battle.Units[7]);
        }

        // An answer with Success false, or no answer, reaches the command's error path: the localised message is shown,
        // and a battle that cannot start goes back to the management scene.
        [Fact]
        public void FailedOrUnansweredRequestShowsTheLocalisedMessage()
        {
            Host.RegisterAsset("Languages/EN", new TextAsset("WF_ALERT_NEGATIVE_1=Not enough gems"));
            bool management = false;
            // The flag turns true when the game loads the management scene.
            Host.RegisterScene("DungeonParkManagement", () => management = true);
            // the live server, as PlayerConfig stores it first (Host.Reset cleared the stored settings, not PlayerConfig itself)
            PlayerConfig.Instance.Server = PlayerConfig.ServerList.PROD;
            UserModel user = LoadUser();
            var messages = new List<string>();
            Model<GameModel>().SystemMessage += (s, e) => messages.Add(e.Type + " " + e.Message);
            Fail("BuyShieldR", "WF_ALERT_NEGATIVE_1");
            Run(new BuyShieldCommand(1));
            // Success false leaves the immunity at 0 and does not leave the scene.
            Assert.Equal(0, user.Immunity);
            Assert.False(management);

            Run(new StartBarbarianChallengeCommand(2, 3, r => Assert.Fail("success"), null));
            // One more frame is stepped before the scene load is seen.
            Host.Step();
            Assert.True(management);
            // Each message reads as type then text. The failure's key is localised through the
            // registered English text, while an unanswered service gives a fixed sentence that
            // names it.
            Assert.Equal(new[] { "Negative Not enough gems", "Negative StartBarbarianChallengeR has no answer" }, messages);
        }

        // A shield gives immunity and takes its price; a claimed quest is completed, its reward added, the new quests listed.
        [Fact]
        public void ShieldGivesImmunityAndClaimedQuestGivesItsReward()
        {
            // An AnalyticsManager is placed in the scene before the player is loaded.
            new GameObject("Analytics").AddComponent<AnalyticsManager>();
            UserModel user = LoadUser();
            int immunityUpdates = 0;
            user.ImmunityUpdated += (s, e) => immunityUpdates++;
            Answer("BuyShieldR", "{'ImmunityTime':86400,'Resources':[2,100,100,100]}");
            AssertSent(Run(new BuyShieldCommand(1)), "BuyShieldR", "{'shieldId':1}");
            // ImmunityTime from the answer becomes Immunity, and ImmunityUpdated fires once.
            Assert.Equal(86400, user.Immunity);
            Assert.Equal(1, immunityUpdates);
            Assert.Equal(2, user.GetResource(Resource.Diamond));

            Answer("ClaimQuestR", "{'NewQuests':[{'id':8,'ResourcesReward':[0,0,0,0]}]}");
            AssertSent(Run(new ClaimQuestCommand(4)), "ClaimQuestR", "{'questId':4}");
            Assert.True(user.Quests[0].Completed);
            Assert.False(user.Quests[1].Completed);
            // Quest 4's reward [5, 20, 0, 0] is added: diamonds 2 + 5 = 7, and gold 100 + 20 =
            // 120, starting from the gold left by the shield answer.
            Assert.Equal(7, user.GetResource(Resource.Diamond));
            Assert.Equal(120, user.GetResource(Resource.Gold));
            Assert.Equal(1, user.QuestsCount);
            // The new quest from the answer comes after the two from the save game.
            Assert.Equal(8, user.Quests[2].id);
        }

        // Troop sharing, likes, friends, tutorial and leaderboards send their keys; the answers are read as their callers read them.
        [Fact]
        public void HouseSocialTutorialAndLeaderboardRequests()
        {
            GameManager.Instance.Init();
            Answer("GetTroopsRequestsR", "{'GiveableTroopsCount':2,'TroopsRequests':[{'UserId':'f1','Name':'Ann'}],'TopPlayerData':{'Name':'Zed','GivenTroops':9}}");
            var troops = new GetTroopsRequestsCommand();
            AssertSent(Run(troops), "GetTroopsRequestsR", "{}");
            // The answer's fields are read into the command's own properties.
            Assert.Equal(2, troops.GiveableTroopsCount);
            Assert.Equal("Ann", Assert.Single(troops.troopsRequests).Name);
            Assert.Equal(9, troops.topPlayer.GivenTroops);

            // These three services need only a successful empty answer.
            foreach (string service in new[] { "SendTroopGiftR", "LikeAUserR", "UpdateTutorialStepR" })
            {
                Answer(service, "{}");
            }
            AssertSent(Run(new SendTroopGiftCommand("f1")), "SendTroopGiftR", "{'toPlayerId':'f1'}");
            AssertSent(Run(new LikeAUserCommand("f1")), "LikeAUserR", "{'toPlayerId':'f1'}");
            AssertSent(Run(new UpdateTutorialStepCommand(3)), "UpdateTutorialStepR", "{'step':3}");

            UserDataFromExternalIdsResult friends = null;
            Answer("GetUserDatasFromExternalIdsR", "{'ExternalPlatform':1,'Users':[{'id':1,'userId':'u2'}]}");
            var request = Run(new GetUserDatasFromExternalIdsCommand(ExternalPlatform.Facebook, new[] { "fb1", "fb2" },
                r => friends = r.OriginalData.Deserialize<UserDataFromExternalIdsResult>(), null));
            // The platform goes as its number, 1, and the ids as a JSON array.
            AssertSent(request, "GetUserDatasFromExternalIdsR", "{'externalPlatform':1,'externalIds':['fb1','fb2']}");
            Assert.Equal("u2", Assert.Single(friends.Users).userId);

            HousesLeaderboard houses = null;
            Answer("GetHousesLeaderboardR", "{'CurrentHouse':{'HouseId':2,'Rank':5},'Houses':[{'HouseId':1,'Rank':1}]}");
            // The callback deserializes the raw answer into HousesLeaderboard, as its caller does.
            AssertSent(Run(new GetHousesLeaderboardCommand(r => houses = StringSerializationAPI.Deserialize<HousesLeaderboard>(r.OriginalData), null)),
                "GetHousesLeaderboardR", "{}");
            Assert.Equal(5, houses.CurrentHouse.Rank);
            Assert.Equal(1, Assert.Single(houses.Houses).HouseId);
        }

        // Error logs go as events (user tags: ModelTests); user details and push registration go through the older processor chain
        // as the SDK's own requests, and the new name is kept once the server has it.
        [Fact]
        public void LogUserDetailsAndPushRegistrationReachTheServer()
        {
            UserModel user = LoadUser();
            Answer("LogR", "{}");
            // The log type goes as the enum's name, "Error".
            AssertSent(Run(new LogCommand("boom", "at X", LogType.Error.ToString())), "LogR", "{'message':'boom','stackTrace':'at X','type':'Error'}");

            Answer("ChangeUserDetailsRequest", "{}");
            // These requests carry an @class field naming the request, which the game's own
            // services do not.
            AssertSent(Run(new ChangeUserDetailsCommand("Bob")), "ChangeUserDetailsRequest", "{'@class':'.ChangeUserDetailsRequest','displayName':'Bob'}");
            // The new display name is kept once the answer arrives.
            Assert.Equal("Bob", user.DisplayName);

            Answer("PushRegistrationRequest", "{}");
            AssertSent(Run(new PushRegistrationRequestCommand("p1")), "PushRegistrationRequest", "{'@class':'.PushRegistrationRequest','deviceOS':'ANDROID','pushId':'p1'}");
        }
    }
}
