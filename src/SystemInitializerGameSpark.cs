/*
 * Drives the title-scene login flow up to loading the battle scene. Init sets the screen options
 * and starts a coroutine that, after half a second, initializes data and resources and enters the
 * login state. SetState records each state and then starts that state's work. Login signs in with
 * Google Play Games and trades the server auth code for a GameSparks session. It stores the
 * returned profile as the current user and, once a nickname exists, checks the version, waits up
 * to five seconds for a push registration ID and loads BattleScene. Popup handlers read
 * currentState to decide whether to sign out, which reloads the title scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SystemInitializerGameSpark : MonoSingleton<SystemInitializerGameSpark>
{

    //Login Page
	public const string	USER_DATA_KEY	= "UserData";

    public PopupAlert alertPopup;
    /// <summary>
    /// Loading overlay; it is hidden before any popup that waits for the player and shown again
    /// while signing out.
    /// </summary>
    public GameObject nodeLoading;
    public PopupCheckSave checkSavePopup;
    public PopupNickName nicknamePopup;
    public PopupNoti notiPopup;
    public NewServerUI newServerPopup;
    public Text textLoadingState;
    public GameObject popupUpdate;
    public GameObject popupServerCheck;

    /// <summary>
    /// Read by the popup handlers to pick their action; it changes only through SetState and starts
    /// as None in Awake.
    /// </summary>
    private LoadingState currentState;

    /// <summary>
    /// Holds the profile only in compressed form; an empty string, not null, is what
    /// CheckDifferentDeviceID treats as no profile.
    /// </summary>
    private string serverUserData = string.Empty;

    /// <summary>
    /// LOGIN_GOOGLE_AND_GAMESPARK covers the whole sign-in and server round trip, LOADING_END is
    /// entered only from FirstInstall, and None is the idle value set in Awake.
    /// </summary>
    public enum LoadingState
    {
        LOGIN_GOOGLE_AND_GAMESPARK,
        LOADING_END,
        None
    }

    void Awake()
    {
        // Lets the player loop keep running while the application is not focused.
        Application.runInBackground = true;
        currentState = LoadingState.None;
        // currentUser is static, so it is cleared here to keep a profile from an earlier visit to
        // this scene, such as after a sign-out reload, from carrying into the new login.
        UserDataAccessor.currentUser = null;

        // Turns off Unity's log output, so the Debug.Log calls in this class print nothing at
        // runtime.
        Debug.logger.logEnabled = false;
    }

    void Update()
    {
        switch (currentState)
        {
            default: break;
        }
    }

    /// <summary>
    /// Resets the coupon manager's in-game notice flag to off and its text to empty.
    /// </summary>
    public void CheckServerAndUpdate()
    {
        bool update = false;
        bool checkServer = false;
        bool existNotice = false;
        string noticeText = string.Empty;

        MonoSingleton<CouponManager>.Instance.ingameNotice = false;
        MonoSingleton<CouponManager>.Instance.ingameNoticeStr = string.Empty;
    }

    /// <summary>
    /// currentState is stored before the state's work starts, because that work may open popups
    /// whose handlers read it; the label text is replaced on every change, and None clears it.
    /// </summary>
    private void SetState(LoadingState state)
    {
        Debug.Log("SetLoadingState : " + state);
        currentState = state;
        switch (state)
        {
            case LoadingState.LOGIN_GOOGLE_AND_GAMESPARK:
                textLoadingState.text = "Login...";
                LoginWithGameSparks();
                break;
            case LoadingState.LOADING_END:
                textLoadingState.text = "Loading.........";
                LoadData();
                break;
            case LoadingState.None:
                textLoadingState.text = string.Empty;
                break;
        }
    }

    public void Start()
    {
      

    }

    /// <summary>
    /// Entry point for the title flow; the 720x1280 fullscreen size and 60 fps target apply to the
    /// whole session, and SleepTimeout.NeverSleep keeps the screen from dimming.
    /// </summary>
    public void Init()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.SetResolution(720, 1280, true);
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;

        MonoSingleton<CouponManager>.Instance.Initialize();

        // The rest of the startup runs in a coroutine so the half-second wait does not block this
        // call.
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        yield return new WaitForSeconds(0.5f);

        // RadarInfo's constructor reads game script data from DataManager, so DataManager is
        // initialized here before the login path builds any user data.
        MonoSingleton<DataManager>.Instance.Initialize();
        MonoSingleton<ResourceLoader>.Instance.Initialize();

        SetState(LoadingState.LOGIN_GOOGLE_AND_GAMESPARK);
    }

    /// <summary>
    /// Builds a Play Games configuration that asks for the profile OAuth scope and requires Google
    /// Plus, and installs it as the platform instance; LoginWithGameSparks installs a default
    /// configuration of its own.
    /// </summary>
    private void InitializeGooglePlay()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .AddOauthScope("profile")   // profile scope 추가
                .RequireGooglePlus()
                .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
    }

    /// <summary>
    /// Swaps the loading overlay for the save check popup.
    /// </summary>
    public void ShowPopupCheck()
    {
        nodeLoading.gameObject.SetActive(false);
        checkSavePopup.gameObject.SetActive(true);
    }

    public void ProcessOriginalLogin()
    {
        Debug.Log("ProcessOriginalLogin");
        newServerPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Cancelling this choice signs out and reloads the title scene.
    /// </summary>
    public void ProcessOriginalLoginCancel()
    {
        StartCoroutine(SignOutCoroutine());
    }

    public void CheckOverwriteAndInitAndDeviceID()
    {
        Debug.Log("CheckOverwriteAndInitAndDeviceID");
    }

    public void CheckFirstInstall()
    {

    }

    /// <summary>
    /// Builds a blank profile as the current user and enters LOADING_END, whose SetState branch
    /// calls LoadData; unlike a login, this path changes currentState.
    /// </summary>
    public void FirstInstall()
    {
        UserData userData = new UserData();

        string jsonString = JsonUtility.ToJson(userData);

        UserDataAccessor.currentUser = userData;
        UserDataAccessor.currentUser.Load();
        UserDataAccessor.currentUser.Load();

        SetState(LoadingState.LOADING_END);
    }

    public void LoadData()
    {
        // Sets the GameSparks request timeout to 10 seconds before the push registration request
        // in WaitAndLoadScene is sent.
        GameSparks.Core.GS.GSPlatform.RequestTimeoutSeconds = 10;

        // When the version check fails, only the update popup is shown and the flow stops here
        // without loading the scene.
        if (GameConfigManager.Instance.IsAvailableVersion())
        {
            TimeManager.Instance.InitializeTime();
            StartCoroutine(WaitAndLoadScene());
        }
        else
        {
            popupUpdate.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Waits one frame, then polls each frame for the push registration ID, adding up frame time;
    /// after 5 seconds it loads the scene without registering. At 60 fps that is about 300 frames.
    /// The loop waits only while the ID equals the empty string.
    /// </summary>
    IEnumerator WaitAndLoadScene()
    {
        yield return null;

        var time = 0.0f;

        while (GCMManager.registerID == string.Empty)
        {
            time += Time.deltaTime;
            if(time >= 5f)
            {
                LoadScene();
                yield break;
            }
            yield return null;
        }


        new GameSparks.Api.Requests.PushRegistrationRequest()
                    .SetDeviceOS("android")
                    .SetPushId(GCMManager.registerID)
                    .Send((response) => {

                        // The scene is loaded in this callback whether or not the registration
                        // reported errors.
                        LoadScene();

                        return;
                    });
    }

    /// <summary>
    /// Expects UserDataAccessor.currentUser to be set by the login or FirstInstall path; it
    /// refreshes the protected values and converts stored times in place before the scene switch.
    /// </summary>
    public void LoadScene()
    {
        UserDataAccessor.currentUser.Load();
        UserDataAccessor.currentUser.LoadTime();
        UserDataAccessor.currentUser.LoadShopPurchaseTime();

        nodeLoading.gameObject.SetActive(false);

        SceneManager.LoadScene("BattleScene");
    }

    public void ShowSystemPopup(string str, bool twoButton)
    {
        // twoButton picks the two-button layout; either way str is shown as given.
        if (twoButton == true)
            notiPopup.SetTwoButtonPopup(str);
        else
            notiPopup.SetPopup(str);
    }

    /// <summary>
    /// Only in the login state does confirming sign out and reload the title scene; the other
    /// states do nothing. LoginWithGameSparks calls LoadData directly, so currentState stays at the
    /// login state through the rest of that flow.
    /// </summary>
    public void OnSystemPopupConfirm()
    {
        switch (currentState)
        {
            case LoadingState.LOGIN_GOOGLE_AND_GAMESPARK:
                StartCoroutine(SignOutCoroutine());
                break;
            case LoadingState.LOADING_END:
                break;
            case LoadingState.None:
                break;
            default:
                break;
        }
        
    }

    /// <summary>
    /// Unlike confirm, cancel signs out in every state; the switch selects nothing.
    /// </summary>
    public void OnSystemPopupCancel()
    {
        switch (currentState)
        {
            case LoadingState.LOGIN_GOOGLE_AND_GAMESPARK:
                break;
            case LoadingState.LOADING_END:
                break;
            case LoadingState.None:
                break;
            default:
                break;
        }

        StartCoroutine(SignOutCoroutine());
    }

    public void OnNoticeOk()
    {
    }

    /// <summary>
    /// The loading overlay is shown first, then Play Games signs out, one frame passes and the
    /// title scene is loaded again.
    /// </summary>
    IEnumerator SignOutCoroutine()
    {
        nodeLoading.gameObject.SetActive(true);

        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

        yield return null;

        SceneManager.LoadScene("TitleSceneGameSpark");
    }

    /// <summary>
    /// Takes the profile from serverUserData when one is held and otherwise starts a blank one;
    /// LoginWithGameSparks clears serverUserData on every attempt and fills it with the profile
    /// that the login brings.
    /// </summary>
    public void CheckDifferentDeviceID()
    {
        // The two-button notice is shown before the current profile is replaced.
        ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_250"), true);

        Debug.Log("!!!");
        if (serverUserData != string.Empty)
        {
            Debug.Log("ExistData " + serverUserData);
            // serverUserData holds the compressed form, so it is decompressed before JsonUtility
            // parses it; Load then refreshes the protected values.
            UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(GameConfigManager.DeCompression(serverUserData));
            UserDataAccessor.currentUser.Load();
        }
        else
        {
            Debug.Log("Notexist");
            UserDataAccessor.currentUser = new UserData();
            UserDataAccessor.currentUser.Load();
        }
    }

    /// <summary>
    /// Registers a fixed test account and then logs in either way; on failure each error field is
    /// only logged.
    /// </summary>
    public void RegisterWithGameSparks()
    {
        new GameSparks.Api.Requests.RegistrationRequest()
            .SetDisplayName("test8")
            .SetPassword("PASSWORD_PLACEHOLDER")
            .SetUserName("test8").Send((response) => 
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Player Registered");
                    LoginWithGameSparks();
                }
                else
                {
                    Debug.Log("Error Registering Player " + response.Errors.BaseData.Values);

                    foreach (KeyValuePair<string, object> kvp in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", kvp.Key, kvp.Value));
                    }      

                    LoginWithGameSparks();
                }
            });
    }

    public void LoginWithGameSparks()
    {
        // Each call installs a default Play Games configuration, activates Play Games as the
        // Social platform and then authenticates, with every later step running in nested
        // callbacks.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
        .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;

        GooglePlayGames.PlayGamesPlatform.Activate();

        Debug.Log("Social Local User Auth.");

        serverUserData = string.Empty;

        Social.localUser.Authenticate((bool success) =>
        {
            // On failure the popup is shown while currentState is still the login state, so
            // confirming it signs out and reloads the title scene.
            if (success)
            {
               
                Debug.Log("Auth was a success!");
                

                try
                {                  
                    // The server auth code from Play Games is what the GameSparks connect request
                    // below trades for a session.
                    GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(

                        (commonStatusCodes, serverAuthCode) =>
                        {
                            Debug.LogFormat("StatusCode: {0}", commonStatusCodes);
                            Debug.LogFormat("AuthCode: {0}", string.IsNullOrEmpty(serverAuthCode) ? "(none)" : "(received)");

                            Debug.Log("UserID: " + GooglePlayGames.PlayGamesPlatform.Instance.GetUserId());

                            // The Social user ID is stored in GameConfigManager before the server
                            // request is sent.
                            GameConfigManager.Instance.SOCIAL_ID = Social.localUser.id;


                            Debug.Log("Login to playfab with google.");

                            // The Play Games user ID also serves as the GameSparks display name.
                            new GameSparks.Api.Requests.GooglePlayConnectRequest()
                            .SetCode(serverAuthCode)
                            .SetDisplayName(GooglePlayGames.PlayGamesPlatform.Instance.GetUserId())
                            .SetErrorOnSwitch(false)
                            .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
                            .Send((response) =>
                            {
                                if (!response.HasErrors)
                                {
                                    Debug.Log("LoginSuccess");

                                    string authToken = response.AuthToken;
                                    string displayName = response.DisplayName;
                                    bool? newPlayer = response.NewPlayer;
                                    GameSparks.Core.GSData scriptData = response.ScriptData;
                                    GameSparks.Api.Responses.AuthenticationResponse._Player switchSummary = response.SwitchSummary;
                                    string userId = response.UserId;

                                    Debug.Log("Player Authenticated...");
                                    Debug.Log(response.ScriptData.JSON);
                                    Debug.Log(response.ScriptData.GetGSData("player_Data").JSON);

                                    // 여기서 json파일로 유저 데이터를 불러온다.
                                    string dataJson = response.ScriptData.GetGSData("player_Data").JSON;
                                    // Kept, compressed as the device check reads it.
                                    serverUserData = GameConfigManager.Compression(dataJson);
                                    // The profile is parsed from the uncompressed JSON and becomes
                                    // the current user at once.
                                    UserData userData = JsonUtility.FromJson<UserData>(dataJson);
                                    UserDataAccessor.currentUser = userData;

                                    Debug.Log(JsonUtility.ToJson(userData));

                                    GameConfigManager.Instance.version = response.ScriptData.GetString("version");

                                    // Only an empty nickName opens the nickname popup and stops
                                    // here; a null one does not equal string.Empty and goes on to
                                    // LoadData.
                                    if (UserDataAccessor.currentUser.nickName == string.Empty)
                                    {
                                        nicknamePopup.gameObject.SetActive(true);
                                        nodeLoading.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        LoadData();
                                    }
                            


                                }
                                else
                                {
                                    // Errors are read only when the error entry is not empty;
                                    // every field is logged, and only the key named error picks a
                                    // popup.
                                    if (response.Errors.GetString("error") != string.Empty)
                                    {
                                        foreach (KeyValuePair<string, object> kvp in response.Errors.BaseData)
                                        {
                                            Debug.Log(string.Format("{0} : {1}", kvp.Key, kvp.Value));

                                            // Error code 31 shows a banned-account message and 27
                                            // opens the server check popup; any other value, a
                                            // number or a text such as a timeout, is shown as it is.
                                            if (kvp.Key == "error" && kvp.Value.ToString() == "31")
                                            {
                                                ShowSystemPopup("Login Error : ACCOUNT BANNED", false);
                                            }
                                            else if(kvp.Key == "error" && kvp.Value.ToString() == "27")
                                            {
                                                popupServerCheck.gameObject.SetActive(true);
                                            }
                                            else if (kvp.Key == "error")
                                            {
                                                ShowSystemPopup("Login Error : " + kvp.Value, false);
                                            }
                                           
                                        }
                                            
                                    }
                                }
                            });
                            
                        });
                }
                catch (Exception e)
                {
                    // Catches exceptions thrown while requesting the auth code; the popup is shown
                    // and the overlay hidden so the player can confirm and sign out.
                    Debug.Log("Error Getting Id Token: " + e.Message);
                    ShowSystemPopup("Error Getting Id Token: " + e.Message, false);
                    nodeLoading.gameObject.SetActive(false);
                }

                return;
            }
            else
            {
                Debug.Log("Fail");
                ShowSystemPopup("GoogleLogin Fail", false);
                nodeLoading.gameObject.SetActive(false);
            }

           
            return;
        });
    }

    public void SaveUserData()
    {
        // Sends the SAVE_PLAYER event with a fixed XP string and 100 gold; the result is only
        // logged, and the current profile is not read.
        new GameSparks.Api.Requests.LogEventRequest()
        .SetEventKey("SAVE_PLAYER") // SAVE_PLAYER matches the event key that we setup in GameSparks earlier
        .SetEventAttribute("XP", "1231231231231232131231231231231231")
        .SetEventAttribute("GOLD", 100)
        .Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Player Saved To GameSparks...");
            }
            else
            {
                Debug.Log("Error Saving Player Data...");
            }
        });
    }

    public void LoadUserData()
    {
        // Requests LOAD_PLAYER and prints three fields of player_Data;
        // UserDataAccessor.currentUser is left unchanged.
        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("LOAD_PLAYER") // LOAD_PLAYER matches the event key that we setup in GameSparks earlier
            .Send((response) => {
                if (!response.HasErrors)
                {
                    Debug.Log("Received Player Data From GameSparks...");

                    GameSparks.Core.GSData data = response.ScriptData.GetGSData("player_Data");

                    print("Player ID: " + data.GetString("playerID"));
                    print("Player XP: " + data.GetString("playerXP"));
                    print("Player Gold: " + data.GetString("playerGold"));
                }
                else
                {
                    Debug.Log("Error Loading Player Data...");
                }
            });


    }

    public void TestGameSpark()
    {
        // Starts the test registration, which then logs in.
        RegisterWithGameSparks();
    }
}
