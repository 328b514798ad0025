using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Player events and the profile copy kept in PlayFab user data under SystemInitializer.USER_DATA_KEY.
/// callbackSave and callbackLoad are set by the screen that waits on the answer; each clears its own.
/// </summary>
public class PlayfabManager : MonoSingleton<PlayfabManager> {

	public CALLBACK_SAVE callbackSave;
	public CALLBACK_LOAD callbackLoad;
	public PopupRetry popupRetry;

	/// <summary>
	/// Writes a player event the way SystemInitializer logs its load exceptions: the name and value
	/// go in the body, under the player's PlayFab id. The answer is not waited on.
	/// </summary>
	public void SendEvent(string type, string data){
		var request = new WriteClientPlayerEventRequest(){
			Body = new Dictionary<string, object>(){
				{"type", type},
				{"data", data}
			},
			EventName = Singleton<GameConfigManager>.Instance.playFabID
		};
		PlayFabClientAPI.WritePlayerEvent(request, result => { }, error => { });
	}

	/// <summary>
	/// Uploads the current profile, compressed as GameConfigManager stores it, and reports the
	/// outcome through callbackSave; with showRetry a failure also opens the battle scene's retry popup.
	/// </summary>
	public void SaveServer(bool showRetry){
		var request = new UpdateUserDataRequest {
			Data = new Dictionary<string, string> {
				{ SystemInitializer.USER_DATA_KEY, GameConfigManager.Compression(JsonUtility.ToJson(UserDataAccessor.currentUser)) }
			}
		};
		PlayFabClientAPI.UpdateUserData(request, result => {
			Debug.Log("SaveServer success");
			if(callbackSave != null){
				callbackSave(true);
			}
		}, error => {
			Debug.Log("SaveServer error : " + error.GenerateErrorReport());
			if(callbackSave != null){
				callbackSave(false);
			}
			if(showRetry){
				popupRetry.ShowPopup();
			}
		});
	}

	/// <summary>
	/// Reads the profile back and makes it the current one, as SystemInitializer does with a server
	/// copy, then reloads the battle scene. No saved profile counts as a failure.
	/// </summary>
	public void LoadServer(){
		var request = new GetUserDataRequest{
			Keys = new List<string> {SystemInitializer.USER_DATA_KEY}
		};
		PlayFabClientAPI.GetUserData(request, result => {
			bool success = result.Data != null && result.Data.ContainsKey(SystemInitializer.USER_DATA_KEY);
			if(success){
				Singleton<GameConfigManager>.Instance.OverwriteCharacterSlot(result.Data[SystemInitializer.USER_DATA_KEY].Value);
				SceneManager.LoadScene("BattleScene");
			}
			if(callbackLoad != null){
				callbackLoad(success);
			}
		}, error => {
			Debug.Log("LoadServer error : " + error.GenerateErrorReport());
			if(callbackLoad != null){
				callbackLoad(false);
			}
		});
	}
}
