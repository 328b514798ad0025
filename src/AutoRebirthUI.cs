/*
 * Runs the auto-rebirth settings panel, which edits UserDataAccessor.currentUser.autoRebirthInfo
 * in place: the target stage, the enable flag and the selected skill. The target stage is shown as
 * three digit texts. The up and down buttons rebuild the stage from those digits, clamp it, store
 * it and then call CheckAndRebirth. When auto-rebirth is enabled and the current stage has reached
 * the target, CheckAndRebirth hides this panel and drives rebirthUI through its rebirth button.
 * Nothing is saved while the panel is open: OnDisable serializes the whole info object to JSON and
 * sends it with the "save_auto_rebirth" GameSparks event.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

public class AutoRebirthUI : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textDescription2;
    public Text[] textNum = new Text[3];
    public Text[] nodeEnable = new Text[4];
    public Text[] textSkill = new Text[4];
    public Text[] textSelect = new Text[4];
    public Toggle toggleEnable;

    /// <summary>
    /// Runs every time the panel is hidden. The request is asynchronous, so SaveCharacterSlot(true)
    /// at the end runs before the server response arrives.
    /// </summary>
    public void OnDisable()
    {
        var json = JsonUtility.ToJson(UserDataAccessor.currentUser.autoRebirthInfo);

        new LogEventRequest()
               .SetEventKey("save_auto_rebirth")
               .SetEventAttribute("info", json)
               .Send((response) =>
               {
                   if (!response.HasErrors)
                   {
                       // On success the indicator is hidden here, and the line after the if/else
                       // hides it again.
                       MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                   }
                   else
                   {
                       Debug.Log("Error Saving Player Data...");
                       Debug.Log(response.Errors.GetString("error"));

                       // When the "error" entry is non-empty, each entry of Errors.BaseData is
                       // logged and its value is passed to HandleErrorCode; both branches make the
                       // same call. Otherwise the raw error JSON is passed as a whole.
                       if (response.Errors.GetString("error") != string.Empty)
                       {
                           foreach (System.Collections.Generic.KeyValuePair<string, object> pair in response.Errors.BaseData)
                           {
                               Debug.Log(string.Format("{0} : {1}", pair.Key, pair.Value));

                               if (pair.Key == "error")
                               {
                                   MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                               }
                               else
                               {
                                   MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                               }
                           }
                       }
                       else
                       {
                           MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                       }
                   }

                   // Sits outside the if/else, so the indicator is hidden once any response
                   // arrives, whether or not it has errors.
                   MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
               });

        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    /// <summary>
    /// Rebuilds all panel text from the stored autoRebirthInfo. OnBtnSelectSkill calls it again to
    /// move the selection marker.
    /// </summary>
    public void Initialize()
    {
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_237");
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_238");

        int stage = UserDataAccessor.currentUser.autoRebirthInfo.rebirthStage;

        SetStageText(stage);

        if (UserDataAccessor.currentUser.autoRebirthInfo.enable)
        {
            toggleEnable.isOn = true;
            textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_240");
        }
        else
        {
            toggleEnable.isOn = false;
            textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_239");
        }

        // Skill numbers are 1-based. Element i shows play-mode skill i+1, and its marker is active
        // only when selectedIndex equals i+1, so a selectedIndex of 0 shows no marker.
        for (int i = 0; i < nodeEnable.Length; i++)
        {
            var data = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(i + 1);

            if (UserDataAccessor.currentUser.autoRebirthInfo.selectedIndex == i + 1)
                nodeEnable[i].gameObject.SetActive(true);
            else
                nodeEnable[i].gameObject.SetActive(false);

            // The value grows linearly from modeLevel 1 and is truncated. For example, value 10,
            // ratio 2 and modeLevel 4 give 10 + 2*3 = 16, shown as "16%".
            int abilityValue = (int)(data.value + data.ratio * (UserDataAccessor.currentUser.modeLevel - 1));
            textSkill[i].text = data.description + " " + abilityValue + "%";

            nodeEnable[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_236");
            textSelect[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_103");
        }
    }

    /// <summary>
    /// Splits the stage into decimal digits: textNum[2] holds hundreds, [1] tens and [0] ones, so
    /// 347 becomes "3", "4", "7". Anything above 999 stays in textNum[2]; 1234 shows "12" there.
    /// </summary>
    private void SetStageText(int stage)
    {
        textNum[2].text = (stage / 100).ToString();
        stage -= (stage / 100) * 100;
        textNum[1].text = (stage / 10).ToString();
        stage -= (stage / 10) * 10;
        textNum[0].text = (stage / 1).ToString();
    }

    /// <summary>
    /// index is 1-based, matching the i + 1 comparison in Initialize.
    /// </summary>
    public void OnBtnSelectSkill(int index)
    {
        UserDataAccessor.currentUser.autoRebirthInfo.selectedIndex = index;

        Initialize();
    }

    /// <summary>
    /// When switched on, a user without vip has the toggle reset to off and sees a toast, and the
    /// enable flag is left unchanged. Only VIP users get the flag set and an immediate
    /// CheckAndRebirth.
    /// </summary>
    public void OnToggle()
    {
        if (toggleEnable.isOn)
        {
            textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_240");

            if (!UserDataAccessor.currentUser.vip)
            {
                toggleEnable.isOn = false;
                MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_191"), 2.0f);
                return;
            }
            else
                UserDataAccessor.currentUser.autoRebirthInfo.enable = true;
            
            // If the target stage is already reached, enabling starts a rebirth at once.
            CheckAndRebirth();
        }
        else
        {
            UserDataAccessor.currentUser.autoRebirthInfo.enable = false;
            textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_239");
        }
    }

    /// <summary>
    /// Acts only when auto-rebirth is enabled and rebirthStage &lt;= currentStageValue (truncated
    /// to int). rebirthUI is activated, then initialised, then its rebirth button handler is
    /// invoked.
    /// </summary>
    public void CheckAndRebirth()
    {
        if (UserDataAccessor.currentUser.autoRebirthInfo.enable)
        {
            if (UserDataAccessor.currentUser.autoRebirthInfo.rebirthStage <= (int)UserDataAccessor.currentUser.currentStageValue)
            {
                this.gameObject.SetActive(false);
                MonoSingleton<BattleManager>.Instance._battleUI.rebirthUI.gameObject.SetActive(true);
                MonoSingleton<BattleManager>.Instance._battleUI.rebirthUI.Initialize();
                MonoSingleton<BattleManager>.Instance._battleUI.rebirthUI.OnBtnRebirth();
            }
        }
    }

    /// <summary>
    /// index selects the digit: 0 for ones, 1 for tens, 2 for hundreds. The digit wraps from 9 to 0
    /// with no carry into the next digit.
    /// </summary>
    public void OnBtnUp(int index)
    {
        string text = textNum[index].text;
        if (int.Parse(text) >= 9)
            textNum[index].text = 0.ToString();
        else
            textNum[index].text = (int.Parse(text) + 1).ToString();

        // The stage is rebuilt from all three digits and then clamped, first to at most 500 and
        // then to at least the "RebirthStage" value. For example, pressing up on the hundreds
        // digit of 499 gives 599, which becomes 500. The minimum is applied last, so it wins if it
        // is above 500.
        int stage = int.Parse(textNum[2].text) * 100 + int.Parse(textNum[1].text) * 10 + int.Parse(textNum[0].text);

        if (stage >= 500)
        {
            SetStageText(500);
            stage = 500;
        }

        // The script value is parsed as a float and truncated, so a text such as "120.0" is
        // accepted.
        var limitStage = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthStage"));

        if (stage < limitStage)
        {
            SetStageText(limitStage);
            stage = limitStage;
        }

        // Written straight into currentUser; it reaches the server only when the panel is
        // disabled.
        UserDataAccessor.currentUser.autoRebirthInfo.rebirthStage = stage;

        CheckAndRebirth();
    }

    /// <summary>
    /// Mirrors OnBtnUp: a digit wraps from 0 to 9 with no borrow, and the same 500 and
    /// "RebirthStage" clamps apply. For example, pressing down on the hundreds digit of 150 gives
    /// 050, which rises to the minimum if 50 is below it.
    /// </summary>
    public void OnBtnDown(int index)
    {
        string text = textNum[index].text;
        if (int.Parse(text) <= 0)
            textNum[index].text = 9.ToString();
        else
            textNum[index].text = (int.Parse(text) - 1).ToString();

        int stage = int.Parse(textNum[2].text) * 100 + int.Parse(textNum[1].text) * 10 + int.Parse(textNum[0].text);

        if (stage >= 500)
        {
            SetStageText(500);
            stage = 500;
        }

        var limitStage = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthStage"));

        if (stage < limitStage)
        {
            SetStageText(limitStage);
            stage = limitStage;
        }

        UserDataAccessor.currentUser.autoRebirthInfo.rebirthStage = stage;

        CheckAndRebirth();
    }
}
