using System.Collections.Generic;
using DG;
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.Stats;
using DG.VO;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using Zenrorel.Commands;
using Zenrorel.IO;
using Zenrorel.Net;

namespace DungeonPark.Tests
{
    // The game's server calls (gaps/net.md section 1): each command built as its caller builds it, frames stepped,
    // the answer given through the server stand-in, then the request the server received and what the command did with the answer.
    public class ServerTests
    {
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

        // The service answers Success with this data (JSON written with single quotes); a service not answered has no answer.
        private void Answer(string service, string data)
        {
            answers[service] = ("{'Success':true,'Data':" + data + "}").Replace('\'', '"');
        }

        // Runs the command until it completes; gives the request the server received for it.
        private static GameSparksServer.Request Run(ICommand command)
        {
            bool completed = false;
            command.Completed += (s, e) => completed = true;
            command.Execute();
            Assert.True(Host.Run(2f, () => completed));
            return GameSparksServer.Received[GameSparksServer.Received.Count - 1];
        }

        private static void AssertSent(GameSparksServer.Request request, string service, string json)
        {
            Assert.Equal(service, request.Service);
            Assert.Equal(json.Replace('\'', '"'), request.Data.JSON);
        }

        private static T Model<T>() where T : BaseModel
        {
            return DataManager.Instance.Get<T>();
        }

        // The models as GameManager registers them, and the user of the save game above.
        private UserModel LoadUser()
        {
            GameManager.Instance.Init();
            Answer("GetSaveGameR", SaveGame);
            Run(new GetSaveGameCommand());
            return Model<UserModel>();
        }

        [Fact]
        public void StreamedPayloadLongerThanOnePacketReachesTheServerWhole()
        {
            string text = new string('x', 100000) + "\"\\\n";
            CommandResponse result = null;
            Answer("LogR", "{'Logged':[1,2]}");
            var command = new ServerRequestStreamCommand<GameSparksServerRequest, ServerDataJSONSerializer>("LogR", r => result = r, null);
            command.AddStringData("message", text).AddNumberData("type", 4).Execute();

            Assert.Empty(GameSparksServer.Received);
            Assert.True(Host.Run(1f, () => result != null));
            var request = Assert.Single(GameSparksServer.Received);
            Assert.Equal("LogR", request.Service);
            Assert.Equal(2, request.Packets);
            Assert.Equal(text, request.Data.GetString("message"));
            Assert.Equal(4L, request.Data.BaseData["type"]);
            Assert.Equal("{\"Logged\":[1,2]}", result.OriginalData);
        }

        // 1.1: the device authentication of the start path (PreLoading) fills the server model and lets the start go on;
        // a maintenance answer or no answer disconnects and shows the maintenance box.
        [Fact]
        public void DeviceAuthenticationSetsUpTheServerModelOrShowsMaintenance()
        {
            GameManager.Instance.Init();
            Answer("DeviceAuthenticationRequest", "{'Type':'PROD','UTCTime':1700000000,'IsCycle':true,'IsCycleInitialized':true,"
                + "'Cycle':{'Id':3},'DeviceId':'d1','DeviceOS':'ANDROID'}");
            var request = Run(new DeviceAuthenticationCommand(GS.GSPlatform.DeviceId, GS.GSPlatform.DeviceOS, r => { }, null));

            Assert.Equal("DeviceAuthenticationRequest", request.Service);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, request.Data.GetString("deviceId"));
            Assert.Equal("ANDROID", request.Data.GetString("deviceOS"));
            GSData scriptData = request.Data.GetObject("scriptData");
            Assert.Equal(VersionNumber.Number, scriptData.GetString("GameVersion"));
            Assert.Equal(32, scriptData.GetObject("DeviceInfos").BaseData.Count);
            ServerModel server = Model<ServerModel>();
            Assert.Equal("PROD", server.Type);
            Assert.Equal(3, server.Cycle.Id);
            Assert.True(server.IsCycle);
            Assert.True(GameManager.Instance.AuthSucess);
            Assert.Equal("d1", GameManager.Instance.DeviceId);

            Answer("DeviceAuthenticationRequest", "{'IsMaintenance':true}");
            Run(new DeviceAuthenticationCommand("d1", "ANDROID", r => { }, null));
            Assert.False(GameManager.Instance.AuthSucess);
            Assert.False(GS.Available);
            Assert.Equal("WF_OS_MAINTENANCE_1", AndroidMessage.Last.title);
        }

        // 1.2: game data fills the game model's items; the save game resets and fills the user.
        [Fact]
        public void GameDataAndSaveGameAreLoaded()
        {
            UserModel user = LoadUser();
            AssertSent(GameSparksServer.Received[0], "GetSaveGameR", "{}");
            Assert.Equal("Keeper", user.DisplayName);
            Assert.Equal(100, user.GetResource(Resource.Gold));
            Assert.Equal(1, user.Workers);
            Assert.Equal(2, user.Quests.Count);

            Answer("GetGameDataR", "{'Buildings':[{'id':1},{'id':2}],'Units':[{'id':7}]}");
            AssertSent(Run(new GetGameDataCommand()), "GetGameDataR", "{}");
            GameModel game = Model<GameModel>();
            Assert.Equal(2, game.Get<BuildingVO>().Count);
            Assert.NotNull(game.Get<UnitVO>(7));
        }
    }
}
