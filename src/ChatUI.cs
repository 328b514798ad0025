/*
 * Shows a global chat in a small or a large panel. Start, when not restoring text kept by
 * CouponManager, lists the "GLOBAL_CHAT" GameSparks team chat and feeds each message to
 * OnUpdateChat. OnEnterChat sends "nickname : text" to the same team. OnUpdateChat appends to the
 * multi-line text, trims it past 100 lines and mirrors the latest message in the one-line text.
 * The class also implements Photon's IChatClientListener, and those callbacks fall back to
 * reloading the GameSparks history. Update and the resume path act only while chatClient is
 * non-null.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using AuthenticationValues = ExitGames.Client.Photon.Chat.AuthenticationValues;

public class ChatData
{
    public string text = "taltator";
    public bool flip = false;
    public string name = "TaltaTor";
}

public class ChatUI : MonoBehaviour, IChatClientListener
{
    ChatData data = new ChatData();
    
    ChatClient chatClient;

    string appid = "YOUR_PHOTON_APP_ID";

    string reserveText = string.Empty;
    string currentChannelName = "channelA";

    public GameObject nodeSmall;
    public GameObject nodeLarge;

    public Text textChat;
    public Text textChatOneLine;

    /// <summary>
    /// Counts lines appended since the last ResetChat or history reload; OnUpdateChat trims once it
    /// passes 100.
    /// </summary>
    private int textLine = 0;

    public InputField textInput;

    private string currentText = string.Empty;

    private bool init = false;
    /// <summary>
    /// While false, Start loads the GameSparks history. When true, Start instead takes over
    /// CouponManager's reserved text and clears it.
    /// </summary>
    private bool useFirebase = false;


    void Start()
    {
        textChat.text = string.Empty;
        currentText = string.Empty;

        if (useFirebase == true)
        {
            if (MonoSingleton<CouponManager>.Instance.reservedText != string.Empty)
            {
                textChat.text = MonoSingleton<CouponManager>.Instance.reservedText;
                MonoSingleton<CouponManager>.Instance.reservedText = string.Empty;
                textChatOneLine.text = MonoSingleton<CouponManager>.Instance.reservedLastText;
                MonoSingleton<CouponManager>.Instance.reservedLastText = string.Empty;
            }
        }
        else
        {
            InitializeChat();
        }
    }

    /// <summary>
    /// Pumps the Photon client each frame so its queued callbacks run on the main thread.
    /// </summary>
    public void Update()
    {
        if (chatClient != null)
        {
            chatClient.Service();
            if (chatClient.State == ChatState.Disconnected)
            {
        

            }
        }
    }

    /// <summary>
    /// Runs the "ChatAdd" PlayFab cloud script with the message; both callbacks return without
    /// acting on the result.
    /// </summary>
    static void StartCloudHelloWorld(string message)
    {
        var request = new PlayFab.ClientModels.ExecuteCloudScriptRequest
        {
            FunctionName = "ChatAdd",
            FunctionParameter = new { message = message },
            GeneratePlayStreamEvent = true,
        };
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request,
            result =>
            {
                return;
            },
            error =>
            {
                return;
            });
    }
    
    /// <summary>
    /// Appends the listed messages starting from the last entry returned and ending with the first.
    /// The existing text is not cleared first.
    /// </summary>
    public void InitializeChat()
    {
        GameSparks.Api.Requests.ListTeamChatRequest request = new GameSparks.Api.Requests.ListTeamChatRequest();
        request.SetTeamId("GLOBAL_CHAT");
        request.Send((response) => {
            var messages = response.Messages;
            var list = messages.ToList();
            for(int i = list.Count - 1; i >= 0 ; --i)
            {
                OnUpdateChat(list[i].Message);
            }
        });
    }

    /// <summary>
    /// After the 100th line, each new line first drops the text up to and including the first
    /// newline before the new one is appended.
    /// </summary>
    public void OnUpdateChat(string str)
    {
        textLine ++;
        if (textLine > 100)
        {
            // Lines are appended with "\n", so the first "\n" ends the oldest line on every
            // platform.
            var index = textChat.text.IndexOf("\n");
            textChat.text = textChat.text.Substring(index + 1);
        }
        textChat.text += "\n" + str;

        textChatOneLine.text = str;
    }

    public void ResetChat()
    {
        textLine = 0;
        textChat.text = string.Empty;
        textChatOneLine.text = string.Empty;
    }

    /// <summary>
    /// Every time the panel is enabled it opens in the small layout.
    /// </summary>
    public void OnEnable()
    {
        OnBtnSmall();
    }

    public void OnBtnLarge()
    {
        nodeSmall.gameObject.SetActive(false);
        nodeLarge.gameObject.SetActive(true);
    }

    public void OnBtnSmall()
    {
        nodeSmall.gameObject.SetActive(true);
        nodeLarge.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignores empty input and prefixes the user's nickname. The input is cleared right after
    /// sending, without waiting for the reply. The copy in sent lets the callback restore the text
    /// even though the field has already been emptied.
    /// </summary>
    public void OnEnterChat()
    {
        currentText = textInput.text;
        if (currentText == string.Empty)
            return;

        Debug.Log("OnEnterChat " + textInput.text);

        var str = UserDataAccessor.currentUser.nickName + " : " + currentText;


        GameSparks.Api.Requests.SendTeamChatMessageRequest request = new GameSparks.Api.Requests.SendTeamChatMessageRequest();
        request.SetMessage(str);
        request.SetTeamId("GLOBAL_CHAT");
        var sent = currentText;
        request.Send((response) => {
            // A failed send puts the message back in the input, so it is not lost.
            if (response.HasErrors)
                textInput.text = sent;
            });

        textInput.text = string.Empty;
        textInput.text = string.Empty;

    }

    static void SendMessageToServer(string messages)
    {
    }

    /// <summary>
    /// On resume with a Photon client, it reloads the GameSparks history only if the client is
    /// Disconnected. On pause, it re-lists the team chat and replaces the shown text and line count
    /// with the fetched history.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus == false)
        {
            if (chatClient == null)
                return;
            Debug.Log("OnPauseState : " + chatClient.State);
            
            if (useFirebase == false)
            {
                if(chatClient.State == ChatState.ConnectedToFrontEnd)
                {
                    return;
                }
                if(chatClient.State == ChatState.Disconnected)
                {
                    InitializeChat();
                }
            }
        }
        else
        {
            GameSparks.Api.Requests.ListTeamChatRequest request = new GameSparks.Api.Requests.ListTeamChatRequest();
            request.SetTeamId("GLOBAL_CHAT");
            request.Send((response) => {
                textChat.text = string.Empty;
                textLine = 0;
                var messages = response.Messages;
                var list = messages.ToList();
                for(int i = list.Count - 1; i >= 0 ; --i)
                {
                    OnUpdateChat(list[i].Message);
                }
            });
        }
    }
    public void OnValueChanged(string str)
    {
        Debug.Log("OnValueChanged");

        currentText = str;
    }

    /// <summary>
    /// Ending the edit, for example by pressing Enter, submits the text.
    /// </summary>
    public void OnEditEnd(string str)
    {
        Debug.Log("OnEditEnd");

        currentText = str;
        OnEnterChat();
    }

    public void DebugReturn(DebugLevel level, string message)
    {
        Debug.Log(string.Format("Chat PhotonDebugReturn {0} : {1}", level, message));
    }

    /// <summary>
    /// Reloads the GameSparks history; it does not reconnect the Photon client.
    /// </summary>
    public void OnDisconnected()
    {
        Debug.Log("Chat Photon OnDisconnectedChat");


        InitializeChat();
    }

    /// <summary>
    /// Joins currentChannelName and then publishes any text held in reserveText, clearing it so it
    /// goes out only once.
    /// </summary>
    public void OnConnected()
    {
        Debug.Log("ChatPhoton OnConnected Chat");
        
        chatClient.Subscribe(new[] { currentChannelName });
        chatClient.Service();

        if (reserveText != string.Empty)
        {
            chatClient.PublishMessage(currentChannelName, reserveText, false);
            SendMessageToServer(reserveText);
            reserveText = string.Empty;
        }
    }

    public void SyncServer()
    {
    }

    public void OnChatStateChange(ChatState state)
    {
        Debug.Log(string.Format("ChatPhoton OnChatStateChange => {0}", state));
        if (state == ChatState.Disconnected)
        {
            InitializeChat();
        }
    }

    /// <summary>
    /// Messages for other channels are dropped. The format uses only argument {1}, so senders are
    /// left out and messages are joined with no separator into a single chat line.
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        string result = string.Empty;
        if (channelName == currentChannelName)
        {
            for (int i = 0; i < senders.Length; ++i)
            {
                result += string.Format("{1}", senders[i], messages[i]);
            }
            Debug.Log("Photon Message: " + result);
            OnUpdateChat(result);
        }
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        Debug.Log(string.Format("Chat Photon OnPrivateMessage"));
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        Debug.Log(string.Format("Chat Photon OnSubscribed"));
        for (int i = 0; i < channels.Length; ++i)
        {
            Debug.Log(string.Format("Result[{0}] : {1}", i, channels[i]));
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        Debug.Log(string.Format("Chat Photon OnUnsubscribed"));
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        Debug.Log(string.Format("Chat Photon OnStatusUpdate"));
    }


}
