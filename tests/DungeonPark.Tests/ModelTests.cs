/*
 * Drives the player and game models through commands whose answers come from
 * GameSparksServer.Responder, which looks up a JSON string stored for each service name. xUnit
 * builds a fresh instance for every test, so the constructor resets the host and the server, then
 * GameManager registers the models. Run stores an answer and steps frames until the command
 * completes. The assertions then read the models back from DataManager.
 */
using System.Collections.Generic;
using DG.Commands.Net;
using DG.Core;
using DG.Model;
using DG.VO;
using GameSparks;
using UnityEngine;
using Xunit;
using Zenrorel.Commands;

namespace DungeonPark.Tests
{
    // The models as the game fills them: the models registered by GameManager, answers from the server stand-in.
    public class ModelTests
    {
        /// <summary>
        /// Resources and MaxResources follow the order Diamond, Gold, Food, Mana, which is how the
        /// resource assertions below read them.
        /// </summary>
        private const string SaveGame = "{\"Success\":true,\"Data\":{\"UserId\":\"u1\",\"DisplayName\":\"Keeper\"," +
            "\"Resources\":[40,1200,800,300],\"MaxResources\":[0,5000,1000,5000],\"Trophies\":120,\"HouseId\":2,\"Likes\":3," +
            "\"UnitResearches\":[{\"Id\":1,\"Level\":2}],\"Tutorial\":[],\"Offers\":[],\"DefenseReports\":[null]," +
            "\"Quests\":[{\"id\":7,\"Progression\":1,\"Value\":5}],\"PVEs\":[],\"UserTags\":{\"Rated\":\"true\"}," +
            "\"Map\":{\"Width\":10,\"Height\":10,\"Workers\":2,\"Blocks\":[]}}}";

        private const string GameData = "{\"Success\":true,\"Data\":{" +
            "\"Buildings\":[{\"id\":1,\"Category\":0,\"ResourceId\":-1},{\"id\":4,\"Category\":2,\"ResourceId\":2}]," +
            "\"Units\":[{\"id\":1,\"HousingSpace\":1}]}}";

        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public ModelTests()
        {
            Host.Reset();
            GameSparksServer.Reset();
            // A service with no stored answer gets null.
            GameSparksServer.Responder = r => answers.ContainsKey(r.Service) ? answers[r.Service] : null;
            GameManager.Instance.Init();
        }

        private void Run(ICommand command, string service, string answer)
        {
            // The answer is stored before Execute, so it is in place whenever the request goes
            // out.
            answers[service] = answer;
            bool done = false;
            // Subscribing before Execute keeps a completion raised inside Execute from being
            // missed.
            command.Completed += (s, e) => done = true;
            command.Execute();
            // Fails if done is not set within Host.Run's 2f bound.
            Assert.True(Host.Run(2f, () => done));
        }

        private static UserModel User
        {
            // Read on every access, so each test sees the model that its own GameManager.Init
            // registered.
            get { return DataManager.Instance.Get<UserModel>(); }
        }

        [Fact]
        public void SaveGameAnsweredByTheServerFillsThePlayer()
        {
            Run(new GetSaveGameCommand(), "GetSaveGameR", SaveGame);

            Assert.Equal("u1", User.UserId);
            Assert.Equal("Keeper", User.DisplayName);
            Assert.Equal(1200, User.GetResource(Resource.Gold));
            // A cap of 0 in MaxResources comes back as int.MaxValue, here for diamonds.
            Assert.Equal(int.MaxValue, User.GetMaxResource(Resource.Diamond));
            Assert.Equal(2, User.Workers);
            Assert.Equal(2, User.GetUnitLevel(1));
            Assert.Equal(7, Assert.Single(User.Quests).id);
            // The single null report in the answer is dropped, which leaves the list empty.
            Assert.Empty(User.DefenseReports);
            Assert.True(User.GetBooleanTag("Rated"));
        }

        [Fact]
        public void GameDataAnsweredByTheServerIsLookedUpByTypeAndId()
        {
            Run(new GetGameDataCommand(), "GetGameDataR", GameData);
            GameModel gameModel = DataManager.Instance.Get<GameModel>();

            // Category 2 of building 4 reads as BuildingCategory.Storage. Get with no id returns
            // every building of the type, and an unknown id gives null.
            Assert.Equal(BuildingCategory.Storage, gameModel.Get<BuildingVO>(4).Category);
            Assert.Equal(2, gameModel.Get<BuildingVO>().Count);
            Assert.Equal(1, gameModel.Get<UnitVO>(1).HousingSpace);
            Assert.Null(gameModel.Get<BuildingVO>(9));
        }

        [Fact]
        public void ResourcesFromAnAnswerStayWithinTheirCapsAndGainsAreAnnounced()
        {
            Run(new GetSaveGameCommand(), "GetSaveGameR", SaveGame);
            var earned = new List<Resource>();
            User.ResourceEarned += (s, e) => earned.Add(e.Resource);

            Run(new ClaimRewardCommand("t"), "ClaimRewardR", "{\"Success\":true,\"Data\":{\"Resources\":[90,6000,700,-5]}}");

            // Traced through the caps 0 (none), 5000, 1000 and 5000: gold 6000 becomes 5000 and
            // mana -5 becomes 0, while diamonds 90 and food 700 stay as they are.
            Assert.Equal(new[] { 90, 5000, 700, 0 }, new[] { User.GetResource(Resource.Diamond), User.GetResource(Resource.Gold),
                User.GetResource(Resource.Food), User.GetResource(Resource.Mana) });
            // Only rises are announced, here diamonds 40 to 90 and gold 1200 to 5000. Food falls
            // from 800 to 700 and mana from 300 to 0, so neither is announced.
            Assert.Equal(new[] { Resource.Diamond, Resource.Gold }, earned);
        }

        [Fact]
        public void HasEnoughResourcesTellsEnoughShortAndAboveTheStorage()
        {
            // The game data gives the game model its buildings, among them building 4 with
            // ResourceId 2, before the save game fills the player.
            Run(new GetGameDataCommand(), "GetGameDataR", GameData);
            Run(new GetSaveGameCommand(), "GetSaveGameR", SaveGame);
            var messages = new List<string>();
            DataManager.Instance.Get<GameModel>().SystemMessage += (s, e) => messages.Add(e.Message);

            // 1 means enough: 1200 gold and 800 food equal the stock exactly, so the bound is
            // inclusive. 1201 gold is one short and gives 0, without any message.
            Assert.Equal(1, User.HasEnoughResources(new[] { 0, 1200, 800, 0 }));
            Assert.Equal(0, User.HasEnoughResources(new[] { 0, 1201, 0, 0 }));
            Assert.Empty(messages);
            // food above its cap (1000): no storage built, the message names the storage to build
            Assert.Equal(-1, User.HasEnoughResources(new[] { 0, 0, 1001, 0 }));
            Assert.Equal("WF_ALERT_NEGATIVE_1", Assert.Single(messages));
        }

        [Fact]
        public void TagAddedIsReadBackAndSentToTheServer()
        {
            Run(new GetSaveGameCommand(), "GetSaveGameR", SaveGame);
            answers["AddUserTagR"] = "{\"Success\":true,\"Data\":{}}";

            User.AddTag("TutoStep", 4);

            // The tag can be read back at once, before the server request has been seen.
            Assert.Equal(4, User.GetIntTag("TutoStep"));
            // The request may go out on a later frame, so the test steps frames until it is
            // received.
            Assert.True(Host.Run(2f, () => GameSparksServer.Received.Exists(r => r.Service == "AddUserTagR")));
            GameSparksServer.Request request = GameSparksServer.Received.Find(r => r.Service == "AddUserTagR");
            Assert.Equal("TutoStep", request.Data.GetString("key"));
            // The integer value reaches the server as the string "4".
            Assert.Equal("4", request.Data.GetString("value"));
        }
    }
}
