using System.Collections.Generic;
using GameSparks;
using UnityEngine;
using Xunit;
using Zenrorel.Commands;
using Zenrorel.Net;

namespace DungeonPark.Tests
{
    // The game's server calls: commands built as the game builds them, frames stepped, answers from the server stand-in.
    public class ServerTests
    {
        public ServerTests()
        {
            Host.Reset();
            GameSparksServer.Reset();
        }

        // Each service answers with the JSON given here; a service not listed has no answer.
        private static void Answer(string service, string json)
        {
            GameSparksServer.Responder = r => r.Service == service ? json : null;
        }

        [Fact]
        public void StreamedPayloadLongerThanOnePacketReachesTheServerWhole()
        {
            string text = new string('x', 100000) + "\"\\\n";
            CommandResponse result = null;
            Answer("LogR", "{\"Success\":true,\"Data\":{\"Logged\":[1,2]}}");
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

        [Fact]
        public void FailedOrUnansweredRequestReachesTheErrorPath()
        {
            var errors = new List<string>();
            int completed = 0;
            Answer("BuyShieldR", "{\"Success\":false,\"Message\":\"WF_ALERT_NEGATIVE_1\"}");
            foreach (string service in new[] { "BuyShieldR", "RateGameR" })
            {
                var command = new ServerRequestStreamCommand<GameSparksServerRequest, ServerDataJSONSerializer>(service, r => Assert.Fail("success"), errors.Add);
                command.Completed += (s, e) => completed++;
                command.Execute();
            }
            Host.Run(1f, () => completed == 2);

            Assert.Equal(new[] { "WF_ALERT_NEGATIVE_1", "RateGameR has no answer" }, errors);
        }
    }
}
