/*
 * Confirms resetting either one relic or every relic and sends the matching GameSparks event.
 * SetReset or SetResetAll must run first: they store the target relic and the owning RelicUI, set
 * the resetAll flag that OnBtnConfirm branches on, and fill the texts. On confirm, the user's cash
 * is checked against the cost and one request at a time is sent, guarded by the request flag. On
 * success the local relic list, cash and relic points are replaced, the battle player data is
 * refreshed, the slot is saved and the relic UI is shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class PopupRelicReset : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textCaution;
    public Text textCost;

    public Text textConfirm;
    public Text textCancel;

    /// <summary>
    /// Target of a single reset. Only SetReset sets it, and only the single-reset branch of
    /// OnBtnConfirm reads it.
    /// </summary>
    Relic selectedRelic;
    RelicUI relicUI;

    /// <summary>
    /// Chooses the branch taken in OnBtnConfirm; whichever of SetReset or SetResetAll ran last
    /// decides it.
    /// </summary>
    bool resetAll;

    /// <summary>
    /// True while a reset request is in flight. Further confirm presses return early until the
    /// reply clears the flag, in either the success path or the error path.
    /// </summary>
    bool request;

    public void SetReset(Relic relic, RelicUI relicUI_)
    {
        selectedRelic = relic;
        relicUI = relicUI_;
        resetAll = false;

        gameObject.SetActive(true);

        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_206");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_207");
        // The cost is shown as the raw script value string, while OnBtnConfirm parses it as a
        // float and truncates it to int before comparing.
        textCost.text = MonoSingleton<DataManager>.Instance.GetGameScriptData("RelicReset");
        textCaution.text = MonoSingleton<TextManager>.Instance.GetText("Ares_209");

        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_202");
    }
    public void SetResetAll(RelicUI relicUI_)
    {
        relicUI = relicUI_;
        resetAll = true;

        // Total cost is the base all-reset price plus one "RelicRockPriceRatio" amount per locked
        // relic. With a base of 500, a ratio of 100 and three locked relics, it comes to 800. If
        // no relics exist or none are locked, only the base is charged.
        int cost = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RelicAllReset"));

        for (int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++)
        {
            if (UserDataAccessor.currentUser.relicList[i].isLock)
            {
                cost += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RelicRockPriceRatio"));
            }
        }

        gameObject.SetActive(true);

        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_203");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_204");
        textCost.text = TextSupport.ToCommaString(cost);


        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_202");

        textCaution.text = MonoSingleton<TextManager>.Instance.GetText("Ares_209");
    }

    public void OnBtnConfirm()
    {
        if (resetAll)
        {
            // The cost is recomputed here rather than stored by SetResetAll, so relics locked or
            // unlocked after the popup opened are counted at confirm time.
            int cost = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RelicAllReset"));

            for (int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++)
            {
                if (UserDataAccessor.currentUser.relicList[i].isLock)
                {
                    cost += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RelicRockPriceRatio"));
                }
            }


            // Cash equal to the cost is enough. Too little cash shows a toast and sends nothing.
            if ((int)UserDataAccessor.currentUser.cashValue >= cost)
            {
                if (request)
                    return;

                request = true;

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

                // The all-reset event sends no attributes, and the reply carries the whole new
                // relic list.
                new LogEventRequest()
                .SetEventKey("relic_reset_all")
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        request = false;

                        string rsp = response.ScriptData.JSON;
                        ResponseRelicResetAll parsed = JsonUtility.FromJson<ResponseRelicResetAll>(rsp);

                        // The list is replaced as a whole and Load then runs on every entry, so
                        // each relic from the reply is loaded before the player data is rebuilt
                        // from it.
                        UserDataAccessor.currentUser.relicList = parsed.relicList;

                        for (int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++)
                            UserDataAccessor.currentUser.relicList[i].Load();

                        // Cash and relic points are overwritten with the server's values.
                        // UpdatePlayerData and RefreshStatSquad then pick up the new relic state.
                        UserDataAccessor.currentUser.cashValue = parsed.cash;
                        UserDataAccessor.currentUser.relicPointValue = parsed.relicPoint;
                        MonoSingleton<BattleManager>.Instance.UpdatePlayerData();
                        MonoSingleton<BattleManager>.Instance._battleUI.RefreshStatSquad();

                        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

                        gameObject.SetActive(false);
                        // The popup hides and the stored RelicUI is shown again with ShowUI(true).
                        // This relies on SetReset or SetResetAll having supplied that RelicUI.
                        relicUI.ShowUI(true);

                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                    }
                    else
                    {
                        request = false;
                        Debug.Log("Error Saving Player Data...");
                        Debug.Log(response.Errors.GetString("error"));

                        // When the "error" value differs from the empty string, each error entry
                        // goes to HandleErrorCode; otherwise the raw errors JSON does. The request
                        // flag was already cleared above, so confirm can be pressed again.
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

                    // Runs after either branch, so the indicator is hidden once any reply has
                    // arrived.
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                });
            }
            else
            {
                MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
            }
        }
        else
        {
            // A single reset uses the flat "RelicReset" price, with no surcharge for locked
            // relics.
            int cost = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RelicReset"));

            if (cost <= (int)UserDataAccessor.currentUser.cashValue)
            {
                if (request)
                    return;

                request = true;

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

                // Only the selected relic's table number is sent. The reply still returns the full
                // relic list, which replaces the local one as in the all-reset branch.
                new LogEventRequest()
                .SetEventKey("relic_reset")
                .SetEventAttribute("relicDBNum", selectedRelic.dbNum)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        request = false;

                        string rsp = response.ScriptData.JSON;
                        ResponseRelicReset parsed = JsonUtility.FromJson<ResponseRelicReset>(rsp);

                        UserDataAccessor.currentUser.relicList = parsed.relicList;

                        for (int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++)
                            UserDataAccessor.currentUser.relicList[i].Load();

                        UserDataAccessor.currentUser.cashValue = parsed.cash;
                        UserDataAccessor.currentUser.relicPointValue = parsed.relicPoint;
                        MonoSingleton<BattleManager>.Instance.UpdatePlayerData();
                        MonoSingleton<BattleManager>.Instance._battleUI.RefreshStatSquad();

                        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

                        gameObject.SetActive(false);
                        relicUI.ShowUI(true);

                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                    }
                    else
                    {
                        request = false;
                        Debug.Log("Error Saving Player Data...");
                        Debug.Log(response.Errors.GetString("error"));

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
    }

    /// <summary>
    /// Cancel only hides the popup. The stored relic, UI and flag stay until the next Set call
    /// overwrites them.
    /// </summary>
    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }
}
