// Stands in for GameSparks.Api.Messages (messages the game's server pushes): a stand-in; they reach
// the listeners only when a test raises them through GSStandIn.
using System;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Messages
{
    public class ScriptMessage
    {
        static ScriptMessage() { Engine.Resetting += () => Listener = null; }
        public static Action<ScriptMessage> Listener;
        public GSData Data { get; internal set; }
    }

    public class SessionTerminatedMessage
    {
        static SessionTerminatedMessage() { Engine.Resetting += () => Listener = null; }
        public static Action<SessionTerminatedMessage> Listener;
    }

    public class TeamChatMessage
    {
        static TeamChatMessage() { Engine.Resetting += () => Listener = null; }
        public static Action<TeamChatMessage> Listener;
        public string Message { get; internal set; }
    }
}
