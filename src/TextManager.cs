/*
 * Builds the UI text table. Initialize decrypts the Ui_text resource with DataManager and keeps
 * one language column per row under its "Index" key, and GetText looks strings up by that key.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
public class TextManager : MonoSingleton<TextManager> {
    private Dictionary<string, string> _textList = new Dictionary<string, string>();
    public void Initialize()
    {
        DontDestroyOnLoad(this.gameObject);
        var textAsset = Resources.Load("Data/Ui_text") as TextAsset;
        Dictionary<string, object>[] rows = JsonReader.Deserialize<Dictionary<string, object>[]>(DataManager.Decrypt(textAsset.text, DataManager.key));
        // Clearing first lets a second Initialize rebuild the table. A repeated "Index" within the
        // data makes the Add at the end of the loop throw.
        _textList.Clear();
        for (int i = 0; i < rows.Length; i++)
        {
            Dictionary<string, object> row = rows[i];
            string text = string.Empty;
            // With the language set to "None", the device language decides. Korean reads the
            // "Text" column, Japanese reads its own column, and every other language uses
            // "English".
            if (Singleton<GameConfigManager>.Instance.GetLanguage() == "None")
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Japanese:
                        // Escaped \n sequences in the data become real line breaks.
                        text = row["Japanese"].ToString().Replace("\\n", "\n");
                        break;
                    case SystemLanguage.Korean:
                        text = row["Text"].ToString().Replace("\\n", "\n");
                        break;
                    default:
                        text = row["English"].ToString().Replace("\\n", "\n");
                        break;
                }
            }
            else
            {
                // A stored language name that cannot be converted to a SystemLanguage falls back
                // to English.
                try
                {
                    switch (Enums.GetEnums<SystemLanguage>(Singleton<GameConfigManager>.Instance.GetLanguage()))
                    {
                        case SystemLanguage.Japanese:
                            text = row["Japanese"].ToString().Replace("\\n", "\n");
                            break;
                        case SystemLanguage.Korean:
                            text = row["Text"].ToString().Replace("\\n", "\n");
                            break;
                        default:
                            text = row["English"].ToString().Replace("\\n", "\n");
                            break;
                    }
                }
                catch(System.Exception)
                {
                    text = row["English"].ToString().Replace("\\n", "\n");
                }
            }
            _textList.Add(row["Index"].ToString(), text);
        }
    }

    /// <summary>
    /// A missing key is logged and returned unchanged, so the screen shows the key itself instead
    /// of failing.
    /// </summary>
    public string GetText(string index)
    {
        if(!_textList.ContainsKey(index))
        {
            Debug.Log("Invalid Text : " + index);
            return index;
        }
        return _textList[index];
    }
}
