// Stand-in-only control surface of the GameSparks stand-in (for host and tests; src/ never calls it):
// records every request, holds the replies, raises server messages; clears on Engine.Resetting.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    public class GSReply
    {
        internal GSData scriptData, errors;
        internal GSReply() { }
        public static GSReply Data(string scriptDataJson) => new GSReply { scriptData = GSData.Parse(scriptDataJson) };
        public static GSReply Error(string errorsJson) => new GSReply { errors = GSData.Parse(errorsJson) };
    }

    public static class GSStandIn
    {
        public class Request { public string Type; public string EventKey; public Dictionary<string, object> Attributes; }

        static readonly Dictionary<string, Func<Request, GSReply>> replies = new Dictionary<string, Func<Request, GSReply>>();

        static GSStandIn() { Engine.Resetting += Reset; }

        public static List<Request> Requests { get; } = new List<Request>();

        public static void SetReply(string key, string scriptDataJson) { GSReply reply = GSReply.Data(scriptDataJson); replies[key] = _ => reply; }
        public static void SetError(string key, string errorsJson) { GSReply reply = GSReply.Error(errorsJson); replies[key] = _ => reply; }
        public static void SetReply(string key, Func<Request, GSReply> reply) { replies[key] = reply; }
        public static void ClearReply(string key) { replies.Remove(key); }

        public static void RaiseScriptMessage(string dataJson)
        {
            var message = new ScriptMessage { Data = GSData.Parse(dataJson) };
            Engine.Schedule(() => ScriptMessage.Listener?.Invoke(message));
        }

        public static void RaiseSessionTerminated() { Engine.Schedule(() => SessionTerminatedMessage.Listener?.Invoke(new SessionTerminatedMessage())); }

        public static void RaiseTeamChat(string message) { Engine.Schedule(() => TeamChatMessage.Listener?.Invoke(new TeamChatMessage { Message = message })); }

        public static void Reset()
        {
            Requests.Clear();
            replies.Clear();
        }

        /// Records the request; on the next frame answers with the reply set then for its event key,
        /// else for its type name, else an empty success.
        internal static void Send(Request request, Action<GSReply> answer)
        {
            Requests.Add(request);
            Engine.Schedule(() =>
            {
                Func<Request, GSReply> reply;
                if (!(request.EventKey != null && replies.TryGetValue(request.EventKey, out reply)) && !replies.TryGetValue(request.Type, out reply))
                    reply = null;
                answer(reply?.Invoke(request) ?? new GSReply());
            });
        }
    }
}
