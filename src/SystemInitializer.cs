/*
 * Runs the startup login and save-selection sequence. It signs in with Google Play Games, logs
 * into PlayFab with the server auth code, checks title data for maintenance, version and notices,
 * then reads the player's PlayFab user data to choose between first install, overwrite,
 * same-device load and different-device load, and finally checks the display name before loading
 * BattleScene. Control moves through SetState, which records currentState and starts that step;
 * each step is asynchronous and calls SetState again from its PlayFab callback. The popup handlers
 * branch on currentState. serverUserData is cleared at login, filled by the user-data check, and
 * read by the two device-ID steps.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PlayFab;
using PlayFab.ClientModels;


public class SystemInitializer : MonoSingleton<SystemInitializer> {

	/// <summary>
	/// Steps of the loading sequence. SetState maps each to the method that runs it, and
	/// OnSystemPopupConfirm branches on the current one. None is the value Awake sets before Init
	/// starts the sequence.
	/// </summary>
	public enum LoadingState{
		LOGIN_GOOGLE_AND_PLAYFAB,
		CHECK_SERVER_AND_UPDATE,
		CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID,
		INIT_USER,
		OVERWRITE_USER,
		CHECK_DEVICE_ID_SAME,
		CHECK_DEVICE_ID_DIFFERENCE,
		LOADING_END,
		None,
	};

	/// <summary>
	/// PlayFab user-data key holding the compressed serialized save. UpdateGoogleID writes it, and
	/// CheckOverwriteAndInitAndDeviceID and OverwriteUserData read it.
	/// </summary>
	public const string USER_DATA_KEY = "UserData";

	public PopupAlert alertPopup;

	public GameObject nodeLoading;
	
	public PopupCheckSave checkSavePopup;
	public PopupNickName nicknamePopup;
	public PopupNoti notiPopup;

	public NewServerUI newServerPopup;
	public Text textLoadingState;
	
	/// <summary>
	/// Last state passed to SetState. Popup handlers read it, so it must name the step that raised
	/// the popup.
	/// </summary>
	LoadingState currentState;

	/// <summary>
	/// Compressed save string fetched from PlayFab, where empty means the account has no save.
	/// LoginPlayfab resets it so a value from an earlier attempt is not reused.
	/// </summary>
	string serverUserData = string.Empty;

	public GameObject popupUpdate;
	public GameObject popupServerCheck;
	
	void Awake(){
		currentState = LoadingState.None;
		Debug.logger.logEnabled = false;
		Debug.logger.logEnabled = false;
	}

	void Update(){
		switch(currentState){
			case LoadingState.LOGIN_GOOGLE_AND_PLAYFAB:
				break;
			case LoadingState.CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID:
				break;
			case LoadingState.INIT_USER:
				break;
			case LoadingState.OVERWRITE_USER:
				break;
			case LoadingState.CHECK_DEVICE_ID_SAME:
				break;
			case LoadingState.CHECK_DEVICE_ID_DIFFERENCE:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Fetches four title-data keys in one request. The order of precedence is maintenance popup,
	/// then update popup, then notice popup, then continuing. For example, with ServerCheck
	/// "false", a Version that differs and a notice present, only the update popup opens. The
	/// CouponManager in-game notice is cleared first, so an absent key leaves it off. ServerCheck
	/// must parse as a bool.
	/// </summary>
	public void CheckServerAndUpdate(){
		bool update = false;
		bool checkServer = false;
		bool existNotice = false;

		string noticeString = string.Empty;
		
		MonoSingleton<CouponManager>.Instance.ingameNotice = false;
		MonoSingleton<CouponManager>.Instance.ingameNoticeStr = string.Empty;

		List<string> keyList = new List<string> {"ServerCheck", "Version", "notice", "ingameNotice"};
		var request = new GetTitleDataRequest{
			Keys = keyList
		};
		PlayFabClientAPI.GetTitleData(request, result => {
			// With no title data every flag stays false, so the flow continues straight to the
			// user-data check.
			if(result.Data == null || result.Data.Count == 0){
				Debug.Log("No user data available");
			}
			else{
				foreach(var record in result.Data){
					Debug.Log(string.Format("TitleData {0} : {1}", record.Key, record.Value));
					if(record.Key == "ServerCheck"){
						checkServer = Boolean.Parse(record.Value);
					}
					if(record.Key == "Version"){
						// Plain string equality, so any mismatch counts as an update, including a
						// server version older than the app.
						if(Application.version.Equals(record.Value)){
							update = false;
						}
						else{
							update = true;
						}
					}
					if(record.Key == "notice"){
						existNotice = true;
						noticeString = record.Value;
					}
					if(record.Key == "ingameNotice"){
						MonoSingleton<CouponManager>.Instance.ingameNotice = true;
						MonoSingleton<CouponManager>.Instance.ingameNoticeStr = record.Value;
					}
				}
			}

			// Only the notice branch resumes, through OnNoticeOk. The maintenance and update
			// popups do not call SetState here.
			if(checkServer){
				popupServerCheck.gameObject.SetActive(true);
			}
			else if(update){
				popupUpdate.gameObject.SetActive(true);
			}
			else if(existNotice){
				notiPopup.SetNoticePopup(noticeString);
			}
			else{
				SetState(LoadingState.CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID);	
			}

		}, error => {
			ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_248"), false);
		});
	}
	
	/// <summary>
	/// Assigns currentState before running the step, so any popup raised inside that step sees the
	/// new state. Each step only starts asynchronous work, and the next SetState comes from its
	/// callback. CHECK_SERVER_AND_UPDATE leaves the loading text as it was.
	/// </summary>
	void SetState(LoadingState state){
		Debug.Log("SetLoadingState : " + state);
		currentState = state;
		switch(state){
			case LoadingState.LOGIN_GOOGLE_AND_PLAYFAB:
				textLoadingState.text = "Login...";
				LoginPlayfab();
				break;
			case LoadingState.CHECK_SERVER_AND_UPDATE:
				CheckServerAndUpdate();
				break;

			case LoadingState.CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID:
				textLoadingState.text = "Checking...";
				TimeManager.Instance.InitializeTime();
				CheckOverwriteAndInitAndDeviceID();
				break;
			
			case LoadingState.INIT_USER:
				textLoadingState.text = "Checking...";
				UpdateFirstInstall();
				break;
			
			case LoadingState.OVERWRITE_USER:
				textLoadingState.text = "Checking......";
				OverwriteUserData();
				break;

			case LoadingState.CHECK_DEVICE_ID_SAME:
				textLoadingState.text = "Loading...";
				CheckUserDataTimeAndLoad();
				break;

			case LoadingState.CHECK_DEVICE_ID_DIFFERENCE:
				textLoadingState.text = "Loading......";
				CheckDifferentDeviceID();
				break;
			
			case LoadingState.LOADING_END:
				textLoadingState.text = "Loading.........";
				LoadData();
				break;

			case LoadingState.None:
				textLoadingState.text = string.Empty;
				break;
			default:
				break;
		}
	}

	public void Start () {
	}

	/// <summary>
	/// Entry point for the sequence. Keeps the screen awake, forces 720x1280 fullscreen at 60 fps
	/// with single touch, initializes CouponManager, then starts the coroutine.
	/// </summary>
	public void Init(){
		// Keeps the screen on during loading.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Screen.SetResolution(720, 1280, true);
		Input.multiTouchEnabled = false;
		Application.targetFrameRate = 60;
		MonoSingleton<CouponManager>.Instance.Initialize();
		StartCoroutine(Initialize());
	}

	/// <summary>
	/// After a half-second wait, initializes the data and resource managers and enters the login
	/// step.
	/// </summary>
	IEnumerator Initialize(){
		yield return new WaitForSeconds(0.5f);
		MonoSingleton<DataManager>.Instance.Initialize();
		MonoSingleton<ResourceLoader>.Instance.Initialize();
		InitializeGooglePlay();
		SetState(LoadingState.LOGIN_GOOGLE_AND_PLAYFAB);
	}

	

	void InitializeGooglePlay(){
	}

	/// <summary>
	/// Configures and activates Play Games as the Social platform, then authenticates. On success
	/// it requests a server auth code and passes it to LoginWithGoogleAccount. CreateAccount is
	/// true, so a first login creates the PlayFab account. Success enters CHECK_SERVER_AND_UPDATE,
	/// and failure goes to OnLoginFailure.
	/// </summary>
	public void LoginPlayfab () {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .AddOauthScope("profile")
                .EnableSavedGames()		
                .RequireGooglePlus() 
                .Build();

		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();

		Debug.Log("Social Local User Auth."+ PlayFabSettings.TitleId);
		serverUserData = string.Empty;
		Social.localUser.Authenticate((bool success) => {
			// if success 
			if (success) {
				Debug.Log("Auth was a success!");
				try{
					PlayGamesPlatform.Instance.GetServerAuthCode((CommonStatusCodes StatusCode, string AuthCode) => 
    				{
						Debug.LogFormat("StatusCode: {0}", StatusCode);
						Debug.LogFormat("AuthCode received: {0}", !string.IsNullOrEmpty(AuthCode));
						Debug.Log("UserID: " + PlayGamesPlatform.Instance.GetUserId());
						// The social ID is stored before the PlayFab login is attempted.
						Singleton<GameConfigManager>.Instance.SOCIAL_ID = Social.localUser.id;

						Debug.Log("Login to playfab with google.");
						var request = new LoginWithGoogleAccountRequest { TitleId = PlayFabSettings.TitleId, CreateAccount = true, ServerAuthCode = AuthCode};
						PlayFabClientAPI.LoginWithGoogleAccount(request, result => {
							SetState(LoadingState.CHECK_SERVER_AND_UPDATE);
						}, OnLoginFailure);
					});
				}
				catch(Exception e){
					Debug.Log("Error Getting Id Token: " + e.Message);
					ShowSystemPopup("Error Getting Id Token: " + e.Message, false);
					nodeLoading.gameObject.SetActive(false);
				}	
				
			}
			// otherwise
			else{
				// currentState is still LOGIN_GOOGLE_AND_PLAYFAB, so confirming this popup signs
				// out and reloads TitleScene.
				Debug.Log("Fail");
				ShowSystemPopup("GoogleLogin Fail", false);
				nodeLoading.gameObject.SetActive(false);
			}
		});
	}

	public void ShowPopupCheck(){
		nodeLoading.gameObject.SetActive(false);
		checkSavePopup.gameObject.SetActive(true);
	}
	
	private void OnLoginSuccess(PlayFab.ClientModels.LoginResult result) {
		Debug.Log ("Congratulations, you made your first successful API call!");
	}

	/// <summary>
	/// Reached when the account has no saved UserData. The new-server popup's buttons lead to the
	/// Confirm or Cancel methods below.
	/// </summary>
	public void ProcessOriginalLogin(){
		Debug.Log("ProcessOriginalLogin");
		newServerPopup.gameObject.SetActive(true);
	}

	public void ProcessOriginalLoginConfirm(){
		Debug.Log("ProcessOriginalLogin");
		// With a save check set, loads the local slots and continues to the nickname check.
		// Otherwise SaveManager.Load takes over.
		if(Singleton<GameConfigManager>.Instance.IsCheckSave()){
			Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
			LoadData();
			Debug.Log("CheckSave Load");
		}
		else{
			Debug.Log("CheckSave Load false");
			MonoSingleton<SaveManager>.Instance.Load();
		}
	}

	public void ProcessOriginalLoginCancel(){
		// Declining signs out and returns to TitleScene.
		StartCoroutine(SignOutCoroutine());
	}

	/// <summary>
	/// Fetches Overwrite, Init, DeviceID and the save in one request. Decision order: no data or
	/// Init not "true" leads to INIT_USER; Overwrite "true" leads to OVERWRITE_USER; a non-empty
	/// stored DeviceID unlike this device leads to CHECK_DEVICE_ID_DIFFERENCE; otherwise an empty
	/// save opens the new-server popup, else CHECK_DEVICE_ID_SAME. Example: Init "true", Overwrite
	/// "false", DeviceID empty and a save present gives CHECK_DEVICE_ID_SAME.
	/// </summary>
	public void CheckOverwriteAndInitAndDeviceID(){
		Debug.Log("CheckOverwriteAndInitAndDeviceID");
		List<string> keyList = new List<string> {"Overwrite", "Init", "DeviceID", USER_DATA_KEY};
		var request = new GetUserDataRequest{
			Keys = keyList
		};
		bool init = false;
		bool overwrite = false;
		string serverSavedDeviceID = string.Empty;
		PlayFabClientAPI.GetUserData(request, result => {
			Debug.Log("Got user data:");
			if(result.Data == null || result.Data.Count == 0){
				Debug.Log("No user data available");
				SetState(LoadingState.INIT_USER);
			}
			else{
				foreach(var record in result.Data){
					Debug.Log(record.Key + " : " + record.Value.Value);
					// Only the exact lowercase text "true" sets a flag.
					if(record.Key == "Overwrite" && record.Value.Value == "true"){
						overwrite = true;
					}
					if(record.Key == "Init" && record.Value.Value == "true"){
						init = true;
					}
					if(record.Key == "DeviceID"){
						serverSavedDeviceID = record.Value.Value;
					}
					if(record.Key == USER_DATA_KEY){
						serverUserData = record.Value.Value;
					}
				}

				

				if(!init){
					SetState(LoadingState.INIT_USER);
				}
				else if(overwrite){
					SetState(LoadingState.OVERWRITE_USER);
				}
				else if(!serverSavedDeviceID.Equals(SystemInfo.deviceUniqueIdentifier) && serverSavedDeviceID != string.Empty){
					SetState(LoadingState.CHECK_DEVICE_ID_DIFFERENCE);
				}
				else{
					// CHECK_DEVICE_ID_SAME is only entered with a non-empty save, which
					// CheckUserDataTimeAndLoad relies on.
					if(serverUserData == string.Empty)
					{
						ProcessOriginalLogin();
					}
					else{
						SetState(LoadingState.CHECK_DEVICE_ID_SAME);
					}
				}
			}
		}, error => {
			Debug.Log("Got error retrieving user data:");
			Debug.Log(error.ErrorMessage);
			ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_248"), false);
		});
	}

	/// <summary>
	/// Requests only the Init key. With no data at all, it builds a default UserData, saves and
	/// loads character slots, marks the save check, and starts the Init write, the ID/save upload
	/// and the nickname check one after another. Any data present opens the new-server popup
	/// instead.
	/// </summary>
	public void CheckFirstInstall(){
		List<string> keyList = new List<string> {"Init"};
		var request = new GetUserDataRequest{
			Keys = keyList
		};
		PlayFabClientAPI.GetUserData(request, result => {
			Debug.Log("Got user data:");
			if(result.Data == null || result.Data.Count == 0){
				Debug.Log("No user data available");

				// default
				var data = new UserData();
				data.Load();
				string jsonString = JsonUtility.ToJson(data);
				UserDataAccessor.currentUser = data;
				UserDataAccessor.currentUser.Load();

				Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
				Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
				Singleton<GameConfigManager>.Instance.SetCheckSave(true);
				UpdateFirstInstall();
				UpdateGoogleID();
				LoadData();

				Debug.Log("1");
			}
			else{
				ProcessOriginalLogin();
			}
		}, error => {
			Debug.Log("Got error retrieving user data:");
			Debug.Log(error.ErrorMessage);
		});
	}

	/// <summary>
	/// Builds a default local user and slots, then starts the Init write. It enters LOADING_END at
	/// once rather than waiting for that write.
	/// </summary>
	public void FirstInstall(){
		// default
		var data = new UserData();
		string jsonString = JsonUtility.ToJson(data);
		UserDataAccessor.currentUser = data;
		UserDataAccessor.currentUser.Load();

		Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
		Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
		Singleton<GameConfigManager>.Instance.SetCheckSave(true);
		UserDataAccessor.currentUser.Load();
		UpdateFirstInstall();
		SetState(LoadingState.LOADING_END);
	}

	/// <summary>
	/// Replaces the local slots with the server save and clears the Overwrite flag so the next
	/// login does not repeat it. That clearing request is not awaited. With no save on the server,
	/// the new-server popup opens instead.
	/// </summary>
	public void OverwriteUserData(){
		List<string> keyList = new List<string> {USER_DATA_KEY};
		var request = new GetUserDataRequest{
			Keys = keyList
		};
		PlayFabClientAPI.GetUserData(request, result => {
			Debug.Log("Got user data:");
			if(result.Data == null || result.Data.Count == 0){
				Debug.Log("No user data available");
				// Nothing to overwrite with: as for an account with no saved UserData, the
				// new-server popup takes over.
				ProcessOriginalLogin();
			}
			else{
				foreach(var record in result.Data){
					if(record.Key == USER_DATA_KEY){
						Debug.Log("Overwrite : " + record.Value.Value);
						Singleton<GameConfigManager>.Instance.OverwriteCharacterSlot(record.Value.Value);

						var clearOverwriteRequest = new UpdateUserDataRequest {
							Data = new Dictionary<string, string> {
								{ "Overwrite", "false" }
							}
						};
						PlayFabClientAPI.UpdateUserData(clearOverwriteRequest, dataresult => {
							Debug.Log("Successfully updated user data");
						}, error => {
							Debug.Log("Got error setting user data Ancestor to Arthur");
							Debug.Log(error.ErrorDetails);
						});
						
						
						// Runs after OverwriteCharacterSlot so the slots loaded and saved here are
						// the ones just written from the server.
						Singleton<GameConfigManager>.Instance.SetCheckSave(true);
						Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
						Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
						SetState(LoadingState.LOADING_END);
					}
				}
			}
		}, error => {
			Debug.Log("Got error retrieving user data:");
			Debug.Log(error.ErrorMessage);
			ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_248"), false);
		});
	}

	/// <summary>
	/// Failure handler for the PlayFab Google login. The state is still the login step, so
	/// confirming the shown report signs out.
	/// </summary>
	void OnLoginFailure(PlayFabError error) {
		Debug.LogWarning ("Something went wrong with your first API call.  :(");
		Debug.LogError ("Here's some debug information:");
		Debug.LogError (error.GenerateErrorReport());
		ShowSystemPopup(error.GenerateErrorReport(), false);
		nodeLoading.gameObject.SetActive(false);
	}

	/// <summary>
	/// Social authentication alone, loading slots on success, with no PlayFab step.
	/// </summary>
	public void Login(){
		Social.localUser.Authenticate((bool success) => {
			if (success) {
				Debug.Log("Success : " + success);
				Debug.Log("ID: " + Social.localUser.id);
				Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
			}
			else{
				Debug.Log("Fail : " + success);
			}
		});
	}

	/// <summary>
	/// Uploads the Google ID, this device's ID and the serialized slots in one write, and loads
	/// BattleScene on success. The DeviceID written here is what later logins compare in
	/// CheckOverwriteAndInitAndDeviceID.
	/// </summary>
	public void UpdateGoogleID(){
		Debug.Log("UpdateGoogleID");
		Debug.Log("GoogleID" + PlayGamesPlatform.Instance.GetUserId());
		Debug.Log("DeviceID" + SystemInfo.deviceUniqueIdentifier);
		Debug.Log(USER_DATA_KEY + Singleton<GameConfigManager>.Instance.GetSlotString());
		var request = new UpdateUserDataRequest {
			Data = new Dictionary<string, string> {
				{ "GoogleID", PlayGamesPlatform.Instance.GetUserId() },
				{ "DeviceID", SystemInfo.deviceUniqueIdentifier },
				{ USER_DATA_KEY, Singleton<GameConfigManager>.Instance.GetSlotString() }
			}
		};
		PlayFabClientAPI.UpdateUserData(request, result => {
			Debug.Log("Successfully updated user data");
			LoadScene();
		}, error => {
			Debug.Log("Got error setting user data Ancestor to Arthur");
			Debug.Log(error.ErrorDetails);
			ShowSystemPopup("Got error setting user data : " + error.GenerateErrorReport(), false);
		});
	}

	/// <summary>
	/// Loads slots and sets Init to "true" so later logins skip INIT_USER. On success it enters
	/// LOADING_END.
	/// </summary>
	public void UpdateFirstInstall(){
		Singleton<GameConfigManager>.Instance.LoadCharacterSlot();

		var request = new UpdateUserDataRequest {
			Data = new Dictionary<string, string> {
				{ "Init", "true" }
			}
		};
		PlayFabClientAPI.UpdateUserData(request, result => {
			Debug.Log("Successfully updated user data");
			SetState(LoadingState.LOADING_END);
		}, error => {
			Debug.Log("Got error setting user data Ancestor to Arthur");
			Debug.Log(error.ErrorDetails);
			ShowSystemPopup(error.GenerateErrorReport(), false);
		});
	}

	public void LoadData(){
		CheckNickNamePlayFab();
	}

	/// <summary>
	/// Fetches account info and stores the PlayFab ID. The ban check comes first, so a banned
	/// account never loads even if it has a name. A present display name is copied into the current
	/// user, the slots are saved, and UpdateGoogleID uploads and loads the scene. A missing name
	/// opens the nickname popup and hides loading.
	/// </summary>
	public void CheckNickNamePlayFab(){
		var request = new GetAccountInfoRequest();
		Singleton<GameConfigManager>.Instance.LoadCharacterSlot();

		PlayFabClientAPI.GetAccountInfo(request, result => {
			Debug.Log("SuccessCheckNickName " + result.AccountInfo.TitleInfo.DisplayName);
			Singleton<GameConfigManager>.Instance.playFabID = result.AccountInfo.PlayFabId;
			if(result.AccountInfo.TitleInfo.isBanned == true){
				ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_249"), false);
			}
			else if(!String.IsNullOrEmpty(result.AccountInfo.TitleInfo.DisplayName)){
				Debug.Log("SuccessCheckNickNameTrue " + result.AccountInfo.TitleInfo.DisplayName);
				Debug.Log("SuccessCheckNickNameTrue? " + result.AccountInfo.TitleInfo.DisplayName.Length);
				// Assumes an earlier step has set UserDataAccessor.currentUser.
				UserDataAccessor.currentUser.nickName = result.AccountInfo.TitleInfo.DisplayName;
				Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
				
				UpdateGoogleID();
			}
			else{
				Debug.Log("SuccessCheckNickNameFalse " + result.AccountInfo.TitleInfo.DisplayName);
				nicknamePopup.gameObject.SetActive(true);
				nodeLoading.gameObject.SetActive(false);
			}
		}, error => {
			Debug.Log("CheckNickNameError : " + error.GenerateErrorReport());
			ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_248"), false);	
		});
	}


	/// <summary>
	/// Account-info handler without the ban check or upload. It loads the scene directly when a
	/// display name exists.
	/// </summary>
	private void OnGetAccountInfo(GetAccountInfoResult result)
	{
		Debug.Log("SuccessCheckNickName " + result.AccountInfo.TitleInfo.DisplayName);
		if(!String.IsNullOrEmpty(result.AccountInfo.TitleInfo.DisplayName)){
			Debug.Log("SuccessCheckNickNameTrue " + result.AccountInfo.TitleInfo.DisplayName);
			Debug.Log("SuccessCheckNickNameTrue? " + result.AccountInfo.TitleInfo.DisplayName.Length);
			UserDataAccessor.currentUser.nickName = result.AccountInfo.TitleInfo.DisplayName;
			LoadScene();
		}
		else{
			Debug.Log("SuccessCheckNickNameFalse " + result.AccountInfo.TitleInfo.DisplayName);
			nicknamePopup.gameObject.SetActive(true);
			nodeLoading.gameObject.SetActive(false);
		}
	}

	public void LoadScene(){
		SceneManager.LoadScene("BattleScene");
	}

	/// <summary>
	/// Both variants go through notiPopup; twoButton selects the confirm/cancel form.
	/// </summary>
	public void ShowSystemPopup(string str, bool twoButton){
		if(twoButton){
			notiPopup.SetTwoButtonPopup(str);
		}
		else{
			notiPopup.SetPopup(str);
		}
	}

	// popup confirm
	public void OnSystemPopupConfirm(){
		// Only two states act on confirm. During login it signs out to TitleScene, and after the
		// different-device warning it continues to LOADING_END. Every other state does nothing.
		switch(currentState){
			case LoadingState.LOGIN_GOOGLE_AND_PLAYFAB:
				StartCoroutine(SignOutCoroutine());
				break;
			case LoadingState.CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID:
				break;
			case LoadingState.INIT_USER:
				break;
			case LoadingState.OVERWRITE_USER:
				break;
			case LoadingState.CHECK_DEVICE_ID_SAME:
				break;
			case LoadingState.CHECK_DEVICE_ID_DIFFERENCE:
				SetState(LoadingState.LOADING_END);
				break;
			case LoadingState.LOADING_END:
				break;
			case LoadingState.None:
				break;
			default:
				break;
		}
	}

	// popup cancel
	public void OnSystemPopupCancel(){
		// Every case is empty, so in any state cancel falls through to signing out and returning
		// to TitleScene.
		switch(currentState){
			case LoadingState.LOGIN_GOOGLE_AND_PLAYFAB:
				break;
			case LoadingState.CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID:
				break;
			case LoadingState.INIT_USER:
				break;
			case LoadingState.OVERWRITE_USER:
				break;
			case LoadingState.CHECK_DEVICE_ID_SAME:
				break;
			case LoadingState.CHECK_DEVICE_ID_DIFFERENCE:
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

	public void OnNoticeOk(){
		// Resumes after the notice popup at the step CheckServerAndUpdate would otherwise have
		// entered.
		SetState(LoadingState.CHECK_OVERWRITE_AND_INIT_AND_DEVICE_ID);
	}

	/// <summary>
	/// Shows the loading node, signs out of Play Games, and waits one frame before loading
	/// TitleScene.
	/// </summary>
	IEnumerator SignOutCoroutine(){
		nodeLoading.gameObject.SetActive(true);
		PlayGamesPlatform.Instance.SignOut();
		yield return null;
		SceneManager.LoadScene("TitleScene");
	}


	/// <summary>
	/// Chooses between the server save and the local save for a same-device login. With no local
	/// user it adopts the server save. Otherwise it compares playedTime as ticks and the larger one
	/// wins: server 600 against local 500 adopts and saves the server copy, while equal values keep
	/// the local one. Exceptions are sent as a player event (LoginException1 or LoginException2,
	/// with message and stack trace), and the flow reaches LOADING_END either way.
	/// </summary>
	public void CheckUserDataTimeAndLoad(){
		Debug.Log("CheckUserDataTimeAndLoad");

			UserData serverUser = null;
			if(serverUserData != string.Empty)
			{
				Debug.Log("ExistServerUser");
				
				serverUser = JsonUtility.FromJson<UserData>(GameConfigManager.DeCompression(serverUserData));
				textLoadingState.text = "Checking Data...";
			}
			Debug.Log("ServerUser : " + serverUserData);
			
			Singleton<GameConfigManager>.Instance.LoadCharacterSlot();
			if(UserDataAccessor.currentUser == null){
				Debug.Log("NotExistSavedData and Create. UseServerUserData");
				textLoadingState.text = "Checking Data....";
				try{
					UserDataAccessor.currentUser = serverUser;
					UserDataAccessor.currentUser.Load();
				}
				catch(Exception e){
					var logRequest = new PlayFab.ClientModels.WriteClientPlayerEventRequest(){
						Body = new Dictionary<string, object>(){
							{"type", "LoginException1"},
							{"data", e.Message + ":" + e.StackTrace}
						},
						EventName = Singleton<GameConfigManager>.Instance.playFabID
					};
					PlayFabClientAPI.WritePlayerEvent(
						logRequest,
					result => { },
					error => {}
					);
				}
			}
			else{
				// playedTime is read as a tick count for the comparison.
				DateTime serverValue = new DateTime(serverUser.playedTime);
				DateTime localValue = new DateTime(UserDataAccessor.currentUser.playedTime);

				Debug.Log("Compare playedTime" + serverValue.Ticks + ">" + localValue.Ticks);

				try{
					if(serverValue.Ticks > localValue.Ticks){
						textLoadingState.text = "Checking Data.....";
						Debug.Log("useServerData");
						UserDataAccessor.currentUser = serverUser;
						UserDataAccessor.currentUser.Load();

						
						// Saves the adopted server copy into the local slots.
						Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
					}
					else{
						textLoadingState.text = "Checking Data......";
						Debug.Log("useLocalData");
					}
				}
				catch(Exception e)
				{
					var logRequest = new PlayFab.ClientModels.WriteClientPlayerEventRequest(){
						Body = new Dictionary<string, object>(){
							{"type", "LoginException2"},
							{"data", e.Message + ":" + e.StackTrace}
						},
						EventName = Singleton<GameConfigManager>.Instance.playFabID
					};
					PlayFabClientAPI.WritePlayerEvent(
						logRequest,
					result => { },
					error => {}
					);
				}
			}
			SetState(LoadingState.LOADING_END);
	}

	/// <summary>
	/// Different-device path. It raises a two-button warning, then at once replaces the current
	/// user with the decompressed server save, or a new UserData if there is none, and saves the
	/// slots. The flow waits on the popup: confirm enters LOADING_END and cancel signs out.
	/// </summary>
	public void CheckDifferentDeviceID(){
		ShowSystemPopup(MonoSingleton<TextManager>.Instance.GetText("Ares_250"), true);
		Debug.Log("!!!");
		if(serverUserData != string.Empty)
		{
			Debug.Log("ExistData " + serverUserData);
			UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(GameConfigManager.DeCompression(serverUserData));
			UserDataAccessor.currentUser.Load();
			
			Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
		}
		else{
			Debug.Log("Notexist");
			UserDataAccessor.currentUser = new UserData();
			UserDataAccessor.currentUser.Load();
			Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
		}
	}
}
