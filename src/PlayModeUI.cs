/*
 * Shows the play-mode screen, with the mode level, stage progress and the four selectable mode
 * skills, and sends the player's skill choice to the GameSparks backend. UpdateUI redraws the
 * normal view; SetWaitSelect and SetNoVip build on it to show the info popup with the magi in
 * acquireMagi, which each resets to 0 once shown. A successful selection stores the returned
 * modeIndex, redraws, tells BattleManager the wait is over and hides the panel; OnBtnInfoConfirm
 * ends the wait without a selection. The request flag blocks a second selection while one is
 * pending.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class PlayModeUI : MonoBehaviour
{
    public Text[] nodeEnable = new Text[4];
    public Text[] textSkill = new Text[4];
    public Text[] textSelect = new Text[4];

    public GageUI gage;

    public Text textTitle;
    public Text textDescription1;
    public Text textDescription2;

    public Image imageBack;
    public Button btnBack;
    public GameObject nodeSelectSkill;
    public GameObject nodeNormal;


    public GameObject nodeInfo;
    public Text textInfoTitle;
    public Text textInfoDescription;
    public Text textInfoDescription2;
    public Text textInfoAcquireMagi;
    public Text textInfoConfirm;
    public GameObject nodeBtnInfoConfirm;

    /// <summary>
    /// Set while a mode_select request is pending and cleared in both response branches, so a
    /// failed request allows a retry.
    /// </summary>
    private bool request = false;
    /// <summary>
    /// SetWaitSelect and SetNoVip format this into the info popup and then reset it to 0, so each
    /// amount is shown once.
    /// </summary>
    public double acquireMagi = 0;

    /// <summary>
    /// Hides the info popup and fills its fixed localized texts once, when the object first wakes.
    /// </summary>
    void Awake()
    {
        nodeInfo.gameObject.SetActive(false);
        textInfoTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_225");
        textInfoDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_226");
        textInfoDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_228");
        textInfoConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
    }

    public void UpdateUI()
    {
        imageBack.gameObject.SetActive(false);
        nodeSelectSkill.gameObject.SetActive(false);
        nodeNormal.gameObject.SetActive(true);
        btnBack.interactable = true;
        PLAY_MODE_DATA playData = MonoSingleton<DataManager>.Instance.GetPlayModeData(UserDataAccessor.currentUser.modeLevel);
        // Progress is modeStage / stage as a float; the float cast on modeStage keeps the division
        // from being an integer one.
        gage.SetGageValue((float)UserDataAccessor.currentUser.modeStage / playData.stage, UserDataAccessor.currentUser.modeStage + "/" + playData.stage);
       
        // Slot i shows mode skill i + 1; only the slot equal to currentUser.modeIndex has its
        // enabled marker on, so an index outside 1 to 4 leaves every marker off.
        for(int i=0; i<nodeEnable.Length; ++i)
        {
            PLAY_MODE_SKILL_DATA skill = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(i + 1);
            if(UserDataAccessor.currentUser.modeIndex == i+1)
            {
                nodeEnable[i].gameObject.SetActive(true);
            }
            else
            {
                nodeEnable[i].gameObject.SetActive(false);
            }

            // The skill percent grows with mode level as value + ratio * (modeLevel - 1),
            // truncated, so level 1 shows the base value.
            int value =(int)(skill.value + skill.ratio*(UserDataAccessor.currentUser.modeLevel - 1));

            textSkill[i].text = skill.description + " " +value + "%";
            nodeEnable[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_102");
            textSelect[i].text =  MonoSingleton<TextManager>.Instance.GetText("Ares_103");
        }

        textDescription1.text =  MonoSingleton<TextManager>.Instance.GetText("Ares_100");
        textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_101");

        textTitle.text =  MonoSingleton<TextManager>.Instance.GetText("Ares_99") + " Lv" + UserDataAccessor.currentUser.modeLevel;
    }


    /// <summary>
    /// Forces a choice: the back button is disabled, the backdrop is shown and the confirm button
    /// is hidden, so the popup closes only through a skill selection.
    /// </summary>
    public void SetWaitSelect()
    {
        UpdateUI();
        nodeSelectSkill.gameObject.SetActive(true);
        nodeNormal.gameObject.SetActive(false);
        textDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_104");
        imageBack.gameObject.SetActive(true);
        btnBack.interactable = false;

        nodeInfo.gameObject.SetActive(true);
        textInfoAcquireMagi.text = TextSupport.ToFormatString(acquireMagi);
        acquireMagi = 0;
        textInfoDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_228");
        nodeBtnInfoConfirm.gameObject.SetActive(false);

        // With auto rebirth enabled the stored index is selected at once and the rebirth UI is
        // hidden.
        if (UserDataAccessor.currentUser.autoRebirthInfo.enable)
        {
            OnBtnSelectSkill(UserDataAccessor.currentUser.autoRebirthInfo.selectedIndex);
            MonoSingleton<BattleManager>.Instance._battleUI.rebirthUI.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Unlike SetWaitSelect, the skill selector stays hidden because UpdateUI hides it, and the
    /// confirm button is shown, so the user can only acknowledge.
    /// </summary>
    public void SetNoVip()
    {
        nodeInfo.gameObject.SetActive(true);
        textInfoAcquireMagi.text = TextSupport.ToFormatString(acquireMagi);
        acquireMagi = 0;
        textInfoDescription2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_227");
        nodeBtnInfoConfirm.gameObject.SetActive(true);
        UpdateUI();
        imageBack.gameObject.SetActive(true);
    }

    /// <summary>
    /// index is the 1-based mode skill index used by GetPlayModeSkillData; on success the server's
    /// modeIndex, not this argument, is stored.
    /// </summary>
    public void OnBtnSelectSkill( int index)
    {  
        if (request)
        {
            return;
        }
        request = true;

        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
        var modeSelect = new LogEventRequest();
        modeSelect.SetEventKey("mode_select");
        modeSelect.SetEventAttribute("modeIndex", index);
        modeSelect.Send((response) =>
        {
            if (!response.HasErrors)
            {
                request = false;
                ResponseModeSelect result = JsonUtility.FromJson<ResponseModeSelect>(response.ScriptData.JSON);

                UserDataAccessor.currentUser.modeIndex = result.modeIndex;
                UpdateUI();
                MonoSingleton<BattleManager>.Instance.WaitSelectPlayModeEnd();
                nodeInfo.gameObject.SetActive(false);
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));
                request = false;
                // When the errors carry an error field, each entry is passed to HandleErrorCode;
                // otherwise the whole errors JSON is passed.
                if (response.Errors.GetString("error") != string.Empty)
                {
                    foreach (var error in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", error.Key, error.Value));

                        if (error.Key == "error")
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
                        }
                    }
                }
                else
                {
                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                }

            }

            // Runs after either branch, so the indicator is hidden once any response arrives.
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
        });
    }
    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the wait without sending a selection, so the current modeIndex stays.
    /// </summary>
    public void OnBtnInfoConfirm()
    {
        MonoSingleton<BattleManager>.Instance.WaitSelectPlayModeEnd();
        nodeInfo.gameObject.SetActive(false);
        OnBtnClose();
    }
}
