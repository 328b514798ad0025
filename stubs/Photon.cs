// Stand-in for the Photon Chat client (ExitGames.Client.Photon, .Chat): the types compile; nothing
// connects, so the client stays Disconnected.
namespace ExitGames.Client.Photon
{
	public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }
}

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { ConnectedToFrontEnd, Disconnected }

	public class AuthenticationValues { }

	public interface IChatClientListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatClient
	{
		/// <summary>
		/// Always Disconnected here, since this client has no way to connect, while Photon's client
		/// moves through its connection states.
		/// </summary>
		public ChatState State => ChatState.Disconnected;
		public void Service() { }
		public bool Subscribe(string[] channels) => false;
		public bool PublishMessage(string channelName, object message, bool forwardAsWebhook) => false;
	}
}
