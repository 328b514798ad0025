// Stands in for GameSparks.Api.Requests (the game's server requests): a stand-in; each setter records
// its value in the request's Attributes (LogEventRequest: the event attributes) for GSStandIn.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey) { record.EventKey = eventKey; return this; }
        public LogEventRequest SetEventAttribute(string key, long value) => Set(key, value);
        public LogEventRequest SetEventAttribute(string key, string value) => Set(key, value);
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
    {
        public GooglePlayConnectRequest SetCode(string code) => Set("code", code);
        public GooglePlayConnectRequest SetDisplayName(string displayName) => Set("displayName", displayName);
        public GooglePlayConnectRequest SetErrorOnSwitch(bool errorOnSwitch) => Set("errorOnSwitch", errorOnSwitch);
        public GooglePlayConnectRequest SetRedirectUri(string redirectUri) => Set("redirectUri", redirectUri);
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest SetDisplayName(string displayName) => Set("displayName", displayName);
        public RegistrationRequest SetPassword(string password) => Set("password", password);
        public RegistrationRequest SetUserName(string userName) => Set("userName", userName);
    }

    public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
    {
        public PushRegistrationRequest SetDeviceOS(string deviceOS) => Set("deviceOS", deviceOS);
        public PushRegistrationRequest SetPushId(string pushId) => Set("pushId", pushId);
    }

    public class ListTeamChatRequest : GSTypedRequest<ListTeamChatRequest, ListTeamChatResponse>
    {
        public ListTeamChatRequest SetTeamId(string teamId) => Set("teamId", teamId);
    }

    public class SendTeamChatMessageRequest : GSTypedRequest<SendTeamChatMessageRequest, SendTeamChatMessageResponse>
    {
        public SendTeamChatMessageRequest SetMessage(string message) => Set("message", message);
        public SendTeamChatMessageRequest SetTeamId(string teamId) => Set("teamId", teamId);
    }
}
