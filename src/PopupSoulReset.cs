/*
 * Shows the soul total of a character's earlier soul levels and, on confirm, sends a soul reset
 * for that character to the GameSparks server. SetPopup must run first, because it stores the
 * character and the CharacterInfoUI that the reply refreshes. The reply updates the character's
 * soul level and the user's magi and cash, and then the info UI is redrawn for the same character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class PopupSoulReset : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textGainSoul;

    public Text textConfirm;
    public Text textCancel;

    CharacterInfoUI characterinfoUI;

    CharacterInfo info;

    /// <summary>
    /// Guards against a second reset request while one is in flight. Both reply paths clear it.
    /// </summary>
    bool request;

    /// <summary>
    /// Does not activate the game object itself.
    /// </summary>
    public void SetPopup(CharacterInfo info_, CharacterInfoUI ui_)
    {
        info = info_;
        characterinfoUI = ui_;

        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_215");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_217");

        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_202");


        double gainSoul = 0;
        // Sums the soul value of every level from 1 up to one below the current level. At level 4
        // that is levels 1, 2 and 3; at level 1 or lower the loop never runs and 0 is shown. The
        // total is floored before display.
        for(int i = 1; i < info.soulLevelValue; i++)
        {
            SOUL_LEVEL_DATA soulLevelData = MonoSingleton<DataManager>.Instance.GetSoulLevelData(i);
            gainSoul += soulLevelData.soul;

        }

        textGainSoul.text = TextSupport.ToCommaString(System.Math.Floor(gainSoul));

    }

    public void OnBtnConfirm()
    {
        // The popup hides before the cash check, so a shortage toast appears with the popup
        // already closed.
        gameObject.SetActive(false);

        int cost = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SoulLvResetPrice"));
        // The price comes from the "SoulLvResetPrice" script value, truncated to int, and cash
        // equal to it is enough.
        if (cost <= (int)UserDataAccessor.currentUser.cashValue)
        {
            if (request)
                return;

            request = true;
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

            new LogEventRequest()
            .SetEventKey("soul_reset")
            .SetEventAttribute("characterID", info.id)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    request = false;
                    string rsp = response.ScriptData.JSON;
                    ResponseSoulReset parsed = JsonUtility.FromJson<ResponseSoulReset>(rsp);

                    CharacterInfo updateInfo = parsed.info;
                    // Only the soul level is copied from the loaded reply into the existing info
                    // object. Holders of that same object see the change, and its other fields
                    // stay as they were.
                    updateInfo.Load();

                    info.soulLevelValue = updateInfo.soulLevelValue;

                    // Magi comes back as a string and is parsed to a double, while cash is
                    // assigned directly.
                    UserDataAccessor.currentUser.magi = double.Parse(parsed.magi);
                    UserDataAccessor.currentUser.cashValue = parsed.cash;

                    characterinfoUI.SetCharacterInfo(info.id);

                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    request = false;
                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        foreach (KeyValuePair<string, object> entry in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", entry.Key, entry.Value));
                            if (entry.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                            }
                        }
                    }
                    else
                    {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                    }

                }

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                
            });
        }
        else
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
        }
    }

    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }

}
