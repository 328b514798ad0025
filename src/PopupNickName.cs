/*
 * Collects a nickname and submits it to GameSparks as a nickname_setting log event. The input
 * handlers keep currentText up to date, and OnBtnCreate sends it unless it is empty. On success
 * the callback stores the returned name and restarts data loading; on failure it shows an error.
 * OnEnable resets the labels each time the popup appears.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class PopupNickName : MonoBehaviour {

    public Text textDescription;
    public Text textPlaceholder;
    public Text textCreate;
    public GameObject nodeLoading;
    public InputField textInput;

    /// <summary>
    /// This holds the latest InputField text and is the only value that is sent.
    /// </summary>
    public string currentText;

    public void OnEnable()
    {
        Initialize();
    }

    public void Initialize()
    {
        textCreate.text = MonoSingleton<TextManager>.Instance.GetText("Ares_148");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_146");
        textPlaceholder.text = MonoSingleton<TextManager>.Instance.GetText("Ares_155");
        nodeLoading.gameObject.SetActive(false);
    }

    public void OnBtnCreate()
    {
        nodeLoading.gameObject.SetActive(true);

        Debug.Log("Request Nickname : " + currentText);
        // Only an exactly empty string is rejected here, so text made of spaces is sent.
        if (currentText == string.Empty)
        {
            nodeLoading.gameObject.SetActive(false);
            textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_149");
            return;
        }

        new LogEventRequest().SetEventKey("nickname_setting")
            .SetEventAttribute("Nickname", currentText)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // The stored name is read from the server's ScriptData JSON, not taken from
                    // currentText.
                    string json = response.ScriptData.JSON;

                    var nickNameResponse = JsonUtility.FromJson<ResponseNickname>(json);

                    Debug.Log("Player Saved To GameSparks...");
                    UserDataAccessor.currentUser.nickName = nickNameResponse.name;
                    // The popup hides before LoadData starts the data load over.
                    gameObject.SetActive(false);
                    //ReStart Load
                    MonoSingleton<SystemInitializerGameSpark>.Instance.LoadData();
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    bool messageSet = false;
                    // Every error entry goes to HandleErrorCode. A value of 5 picks a dedicated
                    // message; otherwise the generic message below is used.
                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> pair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", pair.Key, pair.Value));
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                            if (int.Parse(pair.Value.ToString()) == 5)
                            {
                                messageSet = true;
                                textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_147");
                            }
                        }
                    }
                    if (!messageSet)
                    {
                        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_149");
                    }
                }
                // The loading node is hidden after both success and failure.
                nodeLoading.gameObject.SetActive(false);
            });

        // This runs right after Send is issued, not inside the callback. The nickname has already
        // been captured as the event attribute.
        textInput.text = string.Empty;
    }

    public void OnValueChanged(string str)
    {
        Debug.Log("OnValueChanged" + str);
        currentText = str;
    }

    public void OnEditEnd(string str)
    {
        Debug.Log("OnEditEnd" + str);
        currentText = str;
    }
}
