// Stands in for GameSparks.Api.Messages.ScriptMessage of the GameSparks Unity SDK: a message the server pushes to the game.
// GameSparksServer.PushScriptMessage delivers one to Listener on a later frame.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class ScriptMessage
    {
        public ScriptMessage(string extCode, GSData data)
        {
            ExtCode = extCode;
            Data = data;
        }

        /// <summary>Receives every script message the server pushes.</summary>
        public static Action<ScriptMessage> Listener;

        /// <summary>The code naming the kind of message.</summary>
        public string ExtCode { get; private set; }

        public GSData Data { get; private set; }
    }
}
