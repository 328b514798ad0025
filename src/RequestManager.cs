/*
 * Bridges GameSparks traffic to the battle scene. Awake installs push-message listeners that act
 * only while the active scene is "BattleScene": they put BattleManager into ServerCheck, show
 * popups, set the CouponManager maintenance flag or forward team chat. Request callbacks such as
 * the one in ScenerioComplete pass error values to HandleErrorCode. HandleErrorCode turns a
 * numeric ErrorCode into a toast, a refresh or a return to the title scene. RefreshBattleScene
 * signs in again through Google Play Games, exchanges the server auth code with GameSparks,
 * replaces UserDataAccessor.currentUser from the returned script data and ends in LoadData, while
 * the wait field stops a second refresh from starting.
 */
using UnityEngine;
using System;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class RequestManager : MonoSingleton<RequestManager>
{
    /// <summary>
    /// Set when a refresh starts and cleared only in the GameSparks connect response, on success or
    /// error. While it is true, RefreshBattleScene returns at once, so several errors that arrive
    /// together start one re-login.
    /// </summary>
    bool wait = false;

    public RequestManager() { }
    /// <summary>
    /// Each listener is assigned with =, so it replaces whatever handler that message type held
    /// before.
    /// </summary>
    public override void Awake()
    {
        Debug.Log("RequestManager AWAKE");

        // A terminated session gets the same response as CODE_SESSION_DISCONNECTED in
        // HandleErrorCode: the battle goes to ServerCheck and the notification popup shows the
        // "Ares_247" text.
        SessionTerminatedMessage.Listener = (message) => {
            if (SceneManager.GetActiveScene().name == "BattleScene")
            {
                MonoSingleton<BattleManager>.Instance.state = BattleState.ServerCheck;
                MonoSingleton<BattleManager>.Instance._battleUI.notiPopup.SetPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_247"),false);
            }
        };
        // Only two "Message" values are acted on, and only inside BattleScene; any other message
        // is ignored. ServerMaintenance only raises CouponManager.ServerCheck and does not change
        // the battle state.
        ScriptMessage.Listener = (message) => {
            if (SceneManager.GetActiveScene().name == "BattleScene")
            {
                if (message.Data.GetString("Message") == "ServerMaintenance")
                {

                    Debug.Log("ScriptMessage : " + message.Data.GetString("Message"));
                    MonoSingleton<CouponManager>.Instance.ServerCheck = true;
                }
                else if (message.Data.GetString("Message") == "VersionUpdate")
                {
                    // The pushed version is stored before IsAvailableVersion runs, so the check
                    // judges the new value. If the check fails, the update popup opens and the
                    // battle halts in ServerCheck.
                    Singleton<GameConfigManager>.Instance.version = message.Data.GetString("version");
                    if (!Singleton<GameConfigManager>.Instance.IsAvailableVersion())
                    {
                        MonoSingleton<BattleManager>.Instance._battleUI.popupUpdate.gameObject.SetActive(true);
                        MonoSingleton<BattleManager>.Instance.state = BattleState.ServerCheck;
                    }
                }
            }
        };
        // Chat that arrives outside BattleScene is dropped, not queued.
        TeamChatMessage.Listener = (message) =>
        {
            if (SceneManager.GetActiveScene().name == "BattleScene") {
                Debug.Log("TeamChatMessage : " + message.Message);
                MonoSingleton<BattleManager>.Instance._battleUI.chatUI.OnUpdateChat(message.Message);
            }
        };
        
    }



    public void Initialize()
    {
    }

    /// <summary>
    /// Sends a "scenario_complete" log event. Success is only logged, and every error goes through
    /// HandleErrorCode.
    /// </summary>
    public void ScenerioComplete()
    {
        new LogEventRequest()
          .SetEventKey("scenario_complete")
          .Send((response) => {
                if (!response.HasErrors)
                {
                    Debug.Log("scenario_complete Succes");
                }
                else
                {
                    Debug.Log("scenario_complete Fail");

                    Debug.Log(response.Errors.GetString("error"));
                    // When the "error" entry has text, each entry of the error data goes to
                    // HandleErrorCode whatever its key, because both branches make the same call.
                    // Otherwise the whole error JSON is passed. That text is not an integer, so
                    // HandleErrorCode takes its catch path and, unless the text contains
                    // "timeout", returns to the title scene.
                    if (!string.IsNullOrEmpty(response.Errors.GetString("error")))
                    {
                        foreach(var errorPair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", errorPair.Key, errorPair.Value));
                            if (errorPair.Key == "error") {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(errorPair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(errorPair.Value.ToString());
                            }
                        }
                        
                    }

                    else
                    {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                    }
                }
            });
    }

    /// <summary>
    /// Acts only in BattleScene; in every other scene each error is ignored. The text must parse
    /// with int.Parse, so "12" becomes (ErrorCode)12. A number with no matching case does nothing,
    /// because the switch has no default. Text that does not parse, and any exception thrown inside
    /// a case body, reach the catch block.
    /// </summary>
    public void HandleErrorCode(string errorMessage) {
        if (SceneManager.GetActiveScene().name == "BattleScene") {
            try
            {
                switch ((ErrorCode)int.Parse(errorMessage))
                {
                    case ErrorCode.CODE_OK:
                        break;
                    // Codes that start RefreshBattleScene show their toast first. The refresh
                    // waits two seconds, and the wait flag makes it run once even when several
                    // such codes arrive together.
                    case ErrorCode.CODE_REMAIN_TIME:
                        MonoSingleton<BattleManager>.Instance.ShowToast("Time Error", 2f);
                        StartCoroutine(RefreshBattleScene());
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_CASH:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_NORMAL_TICKET:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_ELITE_TICKET:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
                        break;
                    case ErrorCode.CODE_DUPLICATE_NICKNAME:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_147"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_EXIST_CHARACTER:
                        MonoSingleton<BattleManager>.Instance.ShowToast("Error : can't find character", 2f);
                        break;
                    case ErrorCode.CODE_CHARACTER_MAX_LEVEL:
                        MonoSingleton<BattleManager>.Instance.ShowToast("Error : Max Level", 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_GOLD:
                        MonoSingleton<BattleManager>.Instance.ShowToast("Error : Not enough gold", 2f);
                        StartCoroutine(RefreshBattleScene());
                        break;
                    case ErrorCode.CODE_INVALID_DATA:
                        MonoSingleton<BattleManager>.Instance.ShowToast("Error : Invalid Data", 5f);
                        StartCoroutine(RefreshBattleScene());
                        break;
                    case ErrorCode.CODE_EXIST_SQUAD:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_243"), 2f);
                        break;
                    // Both codes share one branch: the raw code is shown for ten seconds, and
                    // GoTitleScene leaves the battle five seconds later.
                    case ErrorCode.CODE_UNKNOWNERROR:
                    case ErrorCode.CODE_ACCOUNT_BAN:
                        MonoSingleton<BattleManager>.Instance.ShowToast("Error : " + errorMessage, 10f);
                        StartCoroutine(GoTitleScene());
                        break;
                    case ErrorCode.CODE_CANT_SQUAD_REMOVE:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_176"), 2f);
                        break;
                    case ErrorCode.CODE_LIMIT_RAID_RESET:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_176"), 2f);
                        break;
                    // This matched code takes no action, as do several below, which is the same
                    // result as an unlisted code.
                    case ErrorCode.CODE_ALREADY_CLEAR_RAID:
                        break;
                    case ErrorCode.CODE_STONE_SLOT_FULL:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_45"), 2f);
                        break;
                    case ErrorCode.CODE_MAX_STONE_INVENTORY:
                        break;
                    case ErrorCode.CODE_NOT_VIP:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_191"), 2f);
                        break;
                    case ErrorCode.CODE_CANT_DUNGEON_SWEEP:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_212"), 3f);
                        break;
                    case ErrorCode.CODE_CANT_DUNGEON_RESET:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_244"), 2f);
                        break;
                    case ErrorCode.CODE_RELIC_HAVE_ALL:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_205"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_RELIC_POINT:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_RELIC_PIECE:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
                        break;
                    case ErrorCode.CODE_RELIC_MAX_LEVEL:
                        break;
                    case ErrorCode.CODE_NOT_AVAILABLE_RECEIVE_ACHIEVEMENT_REWARD:
                        break;
                    case ErrorCode.CODE_NOT_ENOUGHT_MAGI:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_88"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGHT_SOUL:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_ITEM:
                        break;
                    // Maintenance only sets the CouponManager flag, as the ServerMaintenance
                    // script message does.
                    case ErrorCode.CODE_SERVER_MAINTENANCE:
                        MonoSingleton<CouponManager>.Instance.ServerCheck = true;
                        break;
                    case ErrorCode.CODE_NOT_EXIST_COUPON:
                        break;
                    case ErrorCode.CODE_ALREADY_USE_COUPON:
                        break;
                    case ErrorCode.CODE_SHOP_ITEM_MAX_BUY:
                        break;
                    case ErrorCode.CODE_SESSION_DISCONNECTED:
                        MonoSingleton<BattleManager>.Instance.state = BattleState.ServerCheck;
                        MonoSingleton<BattleManager>.Instance._battleUI.notiPopup.SetPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_247"), false);
                        break;
                    case ErrorCode.CODE_CHAT_BANNED:
                        break;
                    case ErrorCode.CODE_EQUIP_LIMIT_LEVEL:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_300"), 2f);
                        break;
                    case ErrorCode.CODE_NOT_ENOUGH_EQUIP_UPGRADE_ITEM:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_301"), 2f);
                        break;
                    case ErrorCode.CODE_EQUIP_MAX_LEVEL:
                        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_308"), 2f);
                        break;
                }
            }
            catch (Exception e)
            {
                // Text containing "timeout" refreshes the scene. Any other text sends the player
                // to the title scene after GoTitleScene's five-second wait.
                if (errorMessage.Contains("timeout"))
                {
                    MonoSingleton<BattleManager>.Instance.ShowToast("error : " + errorMessage, 2f);
                    StartCoroutine(RefreshBattleScene());
                }
                else
                {
                    MonoSingleton<BattleManager>.Instance.ShowToast("error : " + errorMessage, 2f);
                    StartCoroutine(GoTitleScene());
                }
            }
        }
    }

    /// <summary>
    /// Waits five seconds of scaled game time and then loads the title scene. The coroutine runs on
    /// this object, so it stops if the object is disabled or destroyed first.
    /// </summary>
    IEnumerator GoTitleScene()
    {
        yield return new WaitForSeconds(5f);
        SceneManager.LoadScene("TitleSceneGameSpark");
    }

    /// <summary>
    /// Rebuilds the session: the battle is held in Wait, the loading node appears after two
    /// seconds, Google Play Games signs in again, and GameSparks is connected with a fresh server
    /// auth code. Success ends in LoadData with new user data. A failed sign-in, a failed connect
    /// or an exception loads the title scene.
    /// </summary>
    IEnumerator RefreshBattleScene()
    {
        // A refresh already in progress absorbs this call.
        if (wait)
            yield break;
        wait = true;
        MonoSingleton<BattleManager>.Instance.state = BattleState.Wait;
        yield return new WaitForSeconds(2f);

        MonoSingleton<BattleManager>.Instance._battleUI._nodeLoading.gameObject.SetActive(true);
        {
            // Play Games must be initialized and activated before Social.localUser.Authenticate,
            // because Activate makes it the Social platform that Authenticate uses.
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        }

        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        GooglePlayGames.PlayGamesPlatform.Activate();

        Debug.Log("Social Local User Auth.");

        // Authenticate reports through a callback. Only the success branch continues, and a
        // failure goes straight to the title scene.
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                // Sign in went well. Continue loading the game....
                Debug.Log("Auth was a success!");
                
                try
                {
                    // The server auth code is the credential handed to GooglePlayConnectRequest,
                    // together with the Play Games user id as display name.
                    GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode((GooglePlayGames.BasicApi.CommonStatusCodes StatusCode, string AuthCode) =>
                    {
                        Debug.LogFormat("StatusCode: {0}", StatusCode);
                        Debug.LogFormat("AuthCode: {0}", string.IsNullOrEmpty(AuthCode) ? "(none)" : "(received)");
                        Debug.Log("UserID: " + GooglePlayGames.PlayGamesPlatform.Instance.GetUserId());

                        // After Activate, Social.localUser is the Play Games user, so its id is
                        // what gets stored as SOCIAL_ID.
                        Singleton<GameConfigManager>.Instance.SOCIAL_ID = Social.localUser.id;

                        Debug.Log("Login to playfab with google.");
                        
                        new GooglePlayConnectRequest()
                        .SetCode(AuthCode)
                        .SetDisplayName(GooglePlayGames.PlayGamesPlatform.Instance.GetUserId())
                        .SetErrorOnSwitch(false)
                        .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
                        .Send((response) => {
                            // A failed connect carries no script data: like a failed sign-in, it
                            // sends the player to the title scene, with wait cleared.
                            if (response.HasErrors)
                            {
                                wait = false;
                                SceneManager.LoadScene("TitleSceneGameSpark");
                                return;
                            }
                            Debug.Log("LoginSuccess");
                            string authToken = response.AuthToken;
                            string displayName = response.DisplayName;
                            bool? newPlayer = response.NewPlayer;
                            GSData scriptData = response.ScriptData;
                            AuthenticationResponse._Player switchSummary = response.SwitchSummary;
                            string userId = response.UserId;

                            Debug.Log("Player Authenticated...");
                            Debug.Log(response.ScriptData.JSON);
                            Debug.Log(response.ScriptData.GetGSData("player_Data").JSON);
                            // The player record arrives as the nested "player_Data" object of the
                            // script data. It is turned back into JSON and parsed by JsonUtility
                            // into a new UserData, which replaces currentUser outright.
                            string dataJson = response.ScriptData.GetGSData("player_Data").JSON;
                            UserData tempUser = JsonUtility.FromJson<UserData>(dataJson);
                            UserDataAccessor.currentUser = tempUser;
                            Debug.Log(JsonUtility.ToJson(tempUser));
                            // The server's version is stored before LoadData, whose
                            // IsAvailableVersion check reads it.
                            Singleton<GameConfigManager>.Instance.version = response.ScriptData.GetString("version");
                            // wait is cleared before LoadData so that an error raised while
                            // loading can start a new refresh.
                            wait = false;
                            LoadData();
                        });
                    });
                }
                catch (Exception e)
                {
                    SceneManager.LoadScene("TitleSceneGameSpark");
                }
            }
            else
            {
                // Sign in failed
                Debug.Log("Fail");
                SceneManager.LoadScene("TitleSceneGameSpark");
            }
        });
    }
    
    /// <summary>
    /// Loads the newly set currentUser only when IsAvailableVersion allows it. The order is: time
    /// first, then the user's Load, LoadTime and LoadShopPurchaseTime, then the character screen
    /// and BattleManager.Initialize. With an unavailable version nothing here runs, so the loading
    /// node and Wait state set by RefreshBattleScene are left unchanged.
    /// </summary>
    public void LoadData()
    {
        if (Singleton<GameConfigManager>.Instance.IsAvailableVersion())
        {
            TimeManager.Instance.InitializeTime();
            UserDataAccessor.currentUser.Load();
            UserDataAccessor.currentUser.LoadTime();
            UserDataAccessor.currentUser.LoadShopPurchaseTime();
            MonoSingleton<BattleManager>.Instance._battleUI.OnBtnCharacter();
            MonoSingleton<BattleManager>.Instance.Initialize();
        } else
        {
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
    }
}
