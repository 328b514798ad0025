// Stands in for GameSparks.Api.Responses (the game's server responses): a stand-in; a successful sign-in
// has fixed plausible fields; ListTeamChatResponse.Messages reads the reply's {"messages":[{"message":".."}]}.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly IEnumerable<T> items;
        public GSEnumerable(IEnumerable<T> items) { this.items = items; }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LogEventResponse : GSTypedResponse { }
    public class PushRegistrationResponse : GSTypedResponse { }
    public class SendTeamChatMessageResponse : GSTypedResponse { }

    public class AuthenticationResponse : GSTypedResponse
    {
        public class _Player { }

        /// <summary>
        /// On success these give a fixed token and user id, NewPlayer false and the sent display
        /// name, and SwitchSummary is always null; GameSparks reads them from the server's reply.
        /// </summary>
        public string AuthToken => HasErrors ? null : "standin-auth-token";
        public string DisplayName => HasErrors ? null : request.Attributes.TryGetValue("displayName", out object name) ? (string)name : "Player";
        public bool? NewPlayer => HasErrors ? null : false;
        public _Player SwitchSummary => null;
        public string UserId => HasErrors ? null : "standin-user-id";
    }

    public class RegistrationResponse : AuthenticationResponse { }

    public class ListTeamChatResponse : GSTypedResponse
    {
        public class _ChatMessage { public string Message { get; internal set; } }

        public GSEnumerable<_ChatMessage> Messages => new GSEnumerable<_ChatMessage>(
            ((ScriptData.BaseData.TryGetValue("messages", out object list) ? list : null) as List<object> ?? new List<object>())
            .OfType<IDictionary<string, object>>()
            .Select(m => new _ChatMessage { Message = new GSData(m).GetString("message") }).ToList());
    }
}
