/*
 * Holds player settings and save-slot keys, and moves the player's save between memory, a per-user
 * file and PlayerPrefs. Save text is UserData JSON that Compression gzips and Base64-encodes, and
 * DeCompression reverses it. LoadData prefers the file named after SOCIAL_ID and otherwise falls
 * back to the PlayerPrefs slot or a fresh UserData, writing the file so later loads take the file
 * path. OverwriteCharacterSlot and the file branch of LoadData set UserDataAccessor.currentUser,
 * call its Load, then call SaveCharacterSlot, which prepares the user for saving and contacts the
 * server only when asked.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using Ionic.Zlib;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameConfigManager : Singleton<GameConfigManager> {
    public string EXP_KEY = "exp";
    public string USER_SLOT = "userSlot";
    public string CHARACTER_SLOT_KEY = "userSlot";
    public string CHECK_SAVE_KEY = "check_user_save";
    public string SOCIAL_ID = string.Empty;
    public EScene currentScene;
    public GameSetting gameSetting = new GameSetting();
    public string playFabID = string.Empty;
    public string version = string.Empty;
    public string LANGUAGE_KEY = "language";
    public void Initialize() {

        
    }

    /// <summary>
    /// Compares the version string part by part with Application.version; the first part that
    /// differs decides, false if the local one is greater. Each part must parse as an integer, and
    /// the app version needs at least as many parts, or it throws.
    /// </summary>
    public bool IsAvailableVersion()
    {
        string appv = Application.version;
        string[] appvarr = appv.Split('.');
        string[] local = version.Split('.');
        bool result = true;       
        for (int i = 0; i < local.Length; i++)
        {
            // 1.2.0 against app 2.0.0 gives true: 1 < 2 decides.
            if (int.Parse(local[i]) == int.Parse(appvarr[i]))
            {
                continue;
            }
            else
            {
                result = int.Parse(local[i]) < int.Parse(appvarr[i]);
                break;
            }
        }
        return result;
    }

    public bool IsCheckSave() {
        Debug.Log("GameSparkNotUse This Method");
        return false;
    }

    public void SetCheckSave(bool check) {
        Debug.Log("GameSparkNotUse This Method");
    }
    public string GetSlotString()
    {
        Debug.Log("GameSparkNotUse This Method");
        return string.Empty;
    }

    public void LoadCharacterSlot() {
        Debug.Log("GameSparkNotUse This Method");
    }

    public void OverwriteCharacterSlot(string str) {
        Debug.Log("OverwriteCharacterSlot");
        // The key is rebuilt from SOCIAL_ID on each call, so SOCIAL_ID must be set before any save
        // or load.
        CHARACTER_SLOT_KEY = "userslot" + SOCIAL_ID;
        string decompression = DeCompression(str);
        // The literal empty marks that no user was saved; it is compared after decompression, so
        // the input is the compressed form of that word.
        if (decompression == "empty") {
            UserData _userData = new UserData();
            _userData.Load();
            UserDataAccessor.currentUser = _userData;
        }
        else {
            UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(decompression);

            UserDataAccessor.currentUser.Load();
        }

        SaveCharacterSlot(false);
    }

    public void SaveCharacterSlot(bool saveServer = false) {

        // PrepareSave runs every time; the server save through PlayfabManager happens only when
        // saveServer is true.
        UserDataAccessor.currentUser.PrepareSave();
        if (saveServer)
            MonoSingleton<PlayfabManager>.Instance.SaveServer(true);
        Debug.Log("GameSparkNotUse This Method");
    }

    public static string Compression(string str) {
        byte[] bytes = Encoding.UTF8.GetBytes(str);
        byte[] compressedData = null;

        using (var memStream = new MemoryStream()) {
            // The GZip stream is closed before ToArray so its final compressed block reaches
            // memStream; reading earlier would give truncated data.
            using (var zipStream = new GZipStream(memStream, CompressionMode.Compress)) {
                zipStream.Write(bytes, 0, bytes.Length);
            }

            compressedData = memStream.ToArray();
        }


        return Convert.ToBase64String(compressedData);
    }

    public static string DeCompression(string compressedStr) {
        string ret = null;
        byte[] compressedData = Convert.FromBase64String(compressedStr);
        using (var inputStream = new MemoryStream(compressedData)) {
            using (var gZipStream = new GZipStream(inputStream, CompressionMode.Decompress)) {
                using (var reader = new StreamReader(gZipStream, System.Text.Encoding.UTF8)) {
                    ret = reader.ReadToEnd();
                }
            }
        }

        return ret;
    }

    public void DeleteData() {
        // Builds keys from Social.localUser.id, not SOCIAL_ID, so it removes the file SaveData
        // wrote only when the two ids are equal.
        CHARACTER_SLOT_KEY = "userslot" + Social.localUser.id;
        CHECK_SAVE_KEY = "check_user_save" + Social.localUser.id;
        PlayerPrefs.DeleteKey(CHARACTER_SLOT_KEY);
        PlayerPrefs.DeleteKey(CHECK_SAVE_KEY);
        // The per-user file that SaveData writes goes too, or LoadData would restore the user.
        File.Delete(pathForDocumentsFile(CHARACTER_SLOT_KEY + ".dat"));
    }

    public void SaveData(string slotstring) {
        CHARACTER_SLOT_KEY = "userslot" + SOCIAL_ID;
        string key = CHARACTER_SLOT_KEY + ".dat";
        string filePath = pathForDocumentsFile(key);
        // FileMode.Create overwrites any earlier save; Base64 output has no line breaks, so the
        // whole save fits on the one line that LoadData reads back.
        FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        StreamWriter writer = new StreamWriter(fileStream);
        writer.WriteLine(Compression(slotstring));
        writer.Close();

        fileStream.Close();
    }

    public string LoadData() {
        CHARACTER_SLOT_KEY = "userslot" + SOCIAL_ID;
        string key = CHARACTER_SLOT_KEY + ".dat";
        string filePath = pathForDocumentsFile(key);
        if (File.Exists(filePath)) {
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fileStream);
            string str = null;
            str = sr.ReadLine();
            sr.Close();
            fileStream.Close();

            Debug.Log("loadnew : " + str);

            UserDataAccessor.currentUser = JsonUtility.FromJson<UserData>(DeCompression(str));

            UserDataAccessor.currentUser.Load();

            SaveCharacterSlot(false);
            return str;
        } else {
            // Without a file, the PlayerPrefs slot is used, or a fresh UserData serialized to JSON
            // when that slot holds the empty marker. SaveData then creates the file, so the next
            // call takes the branch above, and the text is returned compressed, the same form the
            // file branch returns.
            string slotString = PlayerPrefs.GetString(CHARACTER_SLOT_KEY, "empty");
            Debug.Log("Slot " + slotString);

            if (slotString == "empty") {
                Debug.Log("EmptyLoad");
                UserData _userData = new UserData();
                Debug.Log("EmptyLoad1");
                Debug.Log("EmptyLoad2");
                slotString = JsonUtility.ToJson(_userData);
            }

            Debug.Log("Slot " + slotString);
            SaveData(slotString);
            return Compression(slotString);
        }
    }

    /// <summary>
    /// Places save files outside the app's data folder. On iOS the last five characters of dataPath
    /// are dropped, the last path segment of what remains is cut, and a Documents subfolder is
    /// used. On Android and elsewhere the file sits in the parent of persistentDataPath or
    /// dataPath; for example an Android persistentDataPath of /p/q/r gives /p/q/userslot1.dat.
    /// </summary>
    public string pathForDocumentsFile(string filename) {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {

            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        } else if (Application.platform == RuntimePlatform.Android) {

            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        } else {

            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }

    public string GetLanguage() {
        Debug.Log("GetLanguage : " + PlayerPrefs.GetString(LANGUAGE_KEY, "None"));
        // Returns None when no language was ever set; otherwise it returns the SystemLanguage name
        // stored by SetLanguage.
        return PlayerPrefs.GetString(LANGUAGE_KEY, "None");
    }

    public void SetLanguage(SystemLanguage lang) {
        Debug.Log("SetLanguage : " + lang);
        PlayerPrefs.SetString(LANGUAGE_KEY, lang.ToString());
    }

}
