/*
 * Keeps the player's data in one Google Play Games saved game named "userData". Save, Load and
 * Delete set the isSaving and isDelete flags and then open that snapshot, resolving conflicts by
 * longest playtime. SavedGameOpened reads the flags to commit pendingSave, delete the snapshot or
 * read it. A read lands in SavedGameLoaded, which rebuilds UserDataAccessor.currentUser and moves
 * on toward TitleScene. A write lands in SavedGameWritten, which reports through callbackSave and
 * quits when QuitApplication asked for it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using SavedGame = GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi.Multiplayer;
using System;

public class SaveManager : MonoSingleton<SaveManager>
{
    /// <summary>
    /// Set by QuitApplication and never cleared; from then on each successful write quits the
    /// application.
    /// </summary>
    bool isQuit = false;
    /// <summary>
    /// Selects the delete branch of SavedGameOpened when isSaving is false. It is cleared once the
    /// delete is issued or the open fails.
    /// </summary>
    bool isDelete = false;
    #region Delegate
    public CALLBACK_SAVE callbackSave;
    public CALLBACK_LOAD callbackLoad;
    #endregion
    const string saveFileName = "userData";
    
    /// <summary>
    /// Checked first in SavedGameOpened, so a pending save wins over a pending delete. Save sets
    /// it, Load and Delete clear it, and a write leaves it set.
    /// </summary>
    bool isSaving = false;
    /// <summary>
    /// Text written by the next commit. Each Save replaces it, so only the latest string is kept.
    /// </summary>
    string pendingSave = string.Empty;

    void Awake()
    {
        // Kept across scene loads, so saved-game callbacks that arrive after a scene change still
        // find this object.
        DontDestroyOnLoad(gameObject);
    }

    public void OnApplicationQuit()
    {
        // The quit is cancelled and the process killed at once, so no later shutdown step of the
        // application runs.
        Application.CancelQuit();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    public void QuitApplication()
    {
        // Only marks the quit. Application.Quit runs in SavedGameWritten once a write succeeds, so
        // a failed write leaves the game running.
        isQuit = true;
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    public void Delete()
    {
        // isSaving is cleared so SavedGameOpened reaches the delete branch instead of committing.
        isSaving = false;
        isDelete = true;
        ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(saveFileName, DataSource.ReadCacheOrNetwork,
            SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
    }

    public void Load()
    {
        Debug.Log("Load");
        // Only isSaving is reset; if a delete is still on its way, the open will run the delete
        // instead of the read. A delete whose open failed is no longer pending.
        isSaving = false;
        ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(saveFileName, DataSource.ReadCacheOrNetwork,
            SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
    }
    public void Save(string compressed)
    {
        Debug.Log("Save");
        isSaving = true;
        // The flag and data are set before the open, because SavedGameOpened reads them when the
        // snapshot arrives.
        pendingSave = compressed;
        ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(saveFileName, DataSource.ReadCacheOrNetwork,
            SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
    }
    
    /// <summary>
    /// On a selection it opens the same file (fileName is saveFileName on every path) and continues
    /// in SavedGameOpened. A cancel or an error reports false through callbackSave only.
    /// </summary>
    public void SavedGameSelected(SelectUIStatus _status, ISavedGameMetadata _game)
    {
        if (_status == SelectUIStatus.SavedGameSelected)
        {
            string fileName = saveFileName;
            if (isSaving)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = saveFileName;
                }
            }
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork,
                SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
        }
        else
        {
            if (callbackSave != null)
            {
                callbackSave(false);
            }
            Debug.LogWarning("Error selecting save game: " + _status);
        }
    }

    public void SavedGameOpened(SavedGameRequestStatus _status, ISavedGameMetadata _game)
    {
        if (_status == SavedGameRequestStatus.Success)
        {
            if (isSaving)
            {
                // Encoded with Encoding.Default, which SavedGameLoaded also uses to decode, so the
                // two must stay matched.
                byte[] data = System.Text.Encoding.Default.GetBytes(pendingSave);
                SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedDescription("Saved at " + DateTime.Now)
                    .Build();
                
                ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(_game, updatedMetadata, data, SavedGameWritten);
            }
            else if(isDelete)
            {
                ((PlayGamesPlatform)Social.Active).SavedGame.Delete(_game);
                // TitleScene is loaded right after the delete call, without waiting for its
                // result.
                UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScene");
                isDelete = false;
            }
            else
            {
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(_game, SavedGameLoaded);
            }
        }
        else
        {
            // A delete whose open failed is dropped, so a later load reads the save.
            isDelete = false;
            // The failure goes to callbackSave whatever the open was for, including a load or a
            // delete.
            if (callbackSave != null)
            {
                callbackSave(false);
            }
            Debug.LogWarning("Error opening game: " + _status);
        }
    }

    public void SavedGameLoaded(SavedGameRequestStatus _status, byte[] _data)
    {
        if (_status == SavedGameRequestStatus.Success)
        {
            Debug.Log("_status == SavedGameRequestStatus.Success");
            // An empty decoded string means the slot holds no data yet.
            string data = System.Text.Encoding.Default.GetString(_data);
            Debug.Log(data);
            if (data == string.Empty)
            {
                // A fresh UserData is built and saved at once. If IsCheckSave is still false, it
                // is set and loading continues in TitleScene, or TitleScene is loaded first.
                UserData newUser = new UserData();
                data = JsonUtility.ToJson(newUser);
                UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(data);
                UserDataAccessor.currentUser.Load();
                Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
                if (!Singleton<GameConfigManager>.Instance.IsCheckSave())
                {
                    Singleton<GameConfigManager>.Instance.SetCheckSave(true);
                    if (SceneManager.GetActiveScene().name == "TitleScene")
                    {
                        MonoSingleton<SystemInitializer>.Instance.LoadData();
                    }
                    else
                    {
                        SceneManager.LoadScene("TitleScene");
                    }
                }
                Debug.Log("NewData");
                Debug.Log(data);
            }
            else
            {
                // When data exists but the check flag is not yet set, SystemInitializer's popup is
                // shown instead of loading the data.
                if (!Singleton<GameConfigManager>.Instance.IsCheckSave())
                {
                    MonoSingleton<SystemInitializer>.Instance.ShowPopupCheck();
                }
                else
                {
                    // Tries three ways in order: plain JSON, then JSON after
                    // GameConfigManager.DeCompression, then a fresh UserData, so unreadable data
                    // ends as a new empty user.
                    try
                    {
                        UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(data);
                        UserDataAccessor.currentUser.Load();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("LoadedException : " + e.Message);
                        try
                        {
                            UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(GameConfigManager.DeCompression(data));
                            UserDataAccessor.currentUser.Load();
                        }
                        catch(Exception e2)
                        {
                            Debug.Log("LoadedException2 : " + e2.Message);
                            UserData newUser = new UserData();
                            data = JsonUtility.ToJson(newUser);
                            UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(data);
                            UserDataAccessor.currentUser.Load();
                        }
                    }
                    // When no save is pending, the slot is saved with false and loading continues
                    // in TitleScene, either directly or after that scene loads.
                    if (!isSaving)
                    {
                        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
                        if (SceneManager.GetActiveScene().name == "TitleScene")
                        {
                            MonoSingleton<SystemInitializer>.Instance.LoadData();
                        }
                        else
                        {
                            SceneManager.LoadScene("TitleScene");
                        }
                    }
                    Debug.Log("ExistData");
                }
            }
        }
        else
        {
            Debug.LogWarning("Error reading game: " + _status);
            // A failed read notifies both callbacks with false.
            if (callbackLoad != null)
            {
                callbackLoad(false);
            }
            if (callbackSave != null)
            {
                callbackSave(false);
            }
        }
    }

    /// <summary>
    /// On success callbackSave gets true and, if isQuit is set, the application quits. On failure
    /// both callbacks get false.
    /// </summary>
    public void SavedGameWritten(SavedGameRequestStatus _status,ISavedGameMetadata _game)
    {
        if (_status == SavedGameRequestStatus.Success)
        {
            Debug.Log("Saved!");
            if (callbackSave != null)
            {
                callbackSave(true);
            }
            if (isQuit)
            {
                Application.Quit();
            }
        }
        else
        {
            Debug.LogWarning("Error saving game: " + _status);
            if (callbackSave != null)
            {
                callbackSave(false);
            }
            if (callbackLoad != null)
            {
                callbackLoad(false);
            }
        }
    }
}
