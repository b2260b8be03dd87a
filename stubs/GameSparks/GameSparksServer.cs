// Stands in for the game's GameSparks server (its Cloud Code), in process: every request the SDK stand-in sends arrives here
// as JSON and is answered on a later frame. A "ServiceR" event streams its JSON payload in packets: each packet is acked with
// scriptData {Success:true} until the stream is whole, then the whole request is answered. The answer is the JSON object the
// Responder gives: by default the file "<service>.json" in Folder (the event's ServiceName, else the request's class, such as
// "DeviceAuthenticationRequest"). An answer object becomes the response's scriptData ({Success, Data, Message}); an answer with
// an "error" key becomes the response's error; no answer gives an error naming the service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace GameSparks
{
    public static class GameSparksServer
    {
        /// <summary>A whole request the server received.</summary>
        public class Request
        {
            /// <summary>The ServiceName of a "ServiceR" event, else the request's class (without the dot).</summary>
            public string Service;

            /// <summary>The decoded payload of a "ServiceR" event, else the whole request.</summary>
            public GSData Data;

            /// <summary>How many packets carried it.</summary>
            public int Packets;
        }

        private class Stream
        {
            public StringBuilder Text = new StringBuilder();
            public int Packets;
        }

        private static readonly Dictionary<string, Stream> streams = new Dictionary<string, Stream>();

        private static int requestCount;

        /// <summary>Every whole request received since the last Reset, in order.</summary>
        public static readonly List<Request> Received = new List<Request>();

        /// <summary>The folder holding the answer files.</summary>
        public static string Folder { get; set; }

        /// <summary>Gives the JSON answer to a request, or null when it has none. Default: ReadAnswerFile.</summary>
        public static Func<Request, string> Responder { get; set; } = ReadAnswerFile;

        public static void Reset()
        {
            Received.Clear();
            streams.Clear();
            Folder = null;
            Responder = ReadAnswerFile;
            GS.Available = true;
            ScriptMessage.Listener = null;
        }

        /// <summary>Reads "&lt;service&gt;.json" from Folder; null when there is no such file.</summary>
        public static string ReadAnswerFile(Request request)
        {
            if (Folder == null)
            {
                return null;
            }
            var path = Path.Combine(Folder, request.Service + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>Pushes a script message to the game on a later frame.</summary>
        public static void PushScriptMessage(string extCode, string dataJson)
        {
            UnityEngine.Host.Later(() =>
            {
                if (ScriptMessage.Listener != null)
                {
                    ScriptMessage.Listener(new ScriptMessage(extCode, GSData.FromJSON(dataJson)));
                }
            });
        }

        internal static void Send(string requestJson, Action<GSData> answer)
        {
            UnityEngine.Host.Later(() => answer(Receive(GSData.FromJSON(requestJson))));
        }

        private static GSData Receive(GSData request)
        {
            var className = request.GetString("@class");
            var response = new Dictionary<string, object>
            {
                { "@class", className.EndsWith("AuthenticationRequest") ? ".AuthenticationResponse" : className.Replace("Request", "Response") },
                { "requestId", (++requestCount).ToString() }
            };

            Request whole;
            if (className == ".LogEventRequest" && request.GetString("eventKey") == "ServiceR")
            {
                var packet = request.GetObject("Packet");
                var streamId = packet.GetString("StreamId");
                Stream stream;
                if (!streams.TryGetValue(streamId, out stream))
                {
                    stream = streams[streamId] = new Stream();
                }
                stream.Text.Append(packet.GetString("Data"));
                stream.Packets++;
                if (stream.Text.Length < Convert.ToInt64(packet.BaseData["StreamLength"]))
                {
                    response["scriptData"] = new Dictionary<string, object> { { "Success", true } };
                    return new GSData(response);
                }
                streams.Remove(streamId);
                whole = new Request { Service = request.GetString("ServiceName"), Data = GSData.FromJSON(stream.Text.ToString()), Packets = stream.Packets };
            }
            else
            {
                whole = new Request { Service = className.TrimStart('.'), Data = request, Packets = 1 };
            }
            Received.Add(whole);

            var answerJson = Responder(whole);
            if (answerJson == null)
            {
                response["error"] = new Dictionary<string, object> { { "error", whole.Service + " has no answer" } };
                return new GSData(response);
            }
            var answer = GSData.FromJSON(answerJson);
            if (answer.ContainsKey("error"))
            {
                response["error"] = answer.BaseData["error"];
            }
            else
            {
                response["scriptData"] = answer.BaseData;
            }
            return new GSData(response);
        }
    }
}
