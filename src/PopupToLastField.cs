/*
 * Offers a jump to the user's current stage field. While that stage has a recorded boss kill time,
 * it shows a live countdown and keeps the confirm button disabled. OnEnable decides whether the
 * countdown coroutine runs, and TimeCoroutine updates the countdown every frame through
 * GetRemainTime. Confirming stores the field in the game settings and loads the battle scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupToLastField : MonoBehaviour
{
    public Text textLastFieldName;
    public Button btnConfirm;
    public void OnEnable()
    {
        FIELD_DATA data;
        data = MonoSingleton<DataManager>.Instance.GetFieldData((int)UserDataAccessor.currentUser.currentStageValue);
        textLastFieldName.text = data.name;

        btnConfirm.interactable = true;

        // Only fields with waves check the kill time. A zero kill time leaves the button enabled
        // with no countdown.
        if(data.waveCount > 0)
        {
            StageInfo stageInfo = UserDataAccessor.currentUser.GetStageInfo(data.num);
            if (stageInfo.bossKillTime != 0)
            {
                StartCoroutine(TimeCoroutine());

                btnConfirm.interactable = false;
            }
        }
    }

    IEnumerator TimeCoroutine()
    {
        FIELD_DATA data = MonoSingleton<DataManager>.Instance.GetFieldData((int)UserDataAccessor.currentUser.currentStageValue);

        while (true)
        {
            yield return null;

            System.TimeSpan remainTS = GetRemainTime();

            // Only the Hours component is shown and the values are not zero-padded, so 1 hour 5
            // minutes 3 seconds reads 1:5:3.
            textLastFieldName.text = data.name + "\n" + MonoSingleton<TextManager>.Instance.GetText("WordMap_BossTime") + string.Format("({0}:{1}:{2}", remainTS.Hours, remainTS.Minutes, remainTS.Seconds) + "남음)";

            // Once the time runs out, the stage's kill time is reset to 0, so the next OnEnable
            // skips the countdown.
            if (remainTS.TotalSeconds <= 0)
            {
                StageInfo stageInfo = UserDataAccessor.currentUser.GetStageInfo(data.num);
                stageInfo.bossKillTime = 0;
                textLastFieldName.text = data.name;
                btnConfirm.interactable = true;
                yield break;
            }
        }
    }

    System.TimeSpan GetRemainTime()
    {
        StageInfo stageInfo = UserDataAccessor.currentUser.GetStageInfo((int)UserDataAccessor.currentUser.currentStageValue);
        // bossKillTime is read as DateTime ticks, and adding the BossRegen seconds gives the
        // respawn time. The remaining time is the span from TimeManager's current time to that
        // respawn time.
        System.DateTime respawnTime = new System.DateTime(stageInfo.bossKillTime);
        int bossTime = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("BossRegen"));
        respawnTime = respawnTime.AddSeconds(bossTime);

        return TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), respawnTime);
    }

    public void OnBtnConfirm()
    {
        Singleton<GameConfigManager>.Instance.gameSetting.fieldNum = (int)UserDataAccessor.currentUser.currentStageValue;
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
        MonoSingleton<GameManager>.Instance.ChangeScene(EScene.Battle);

        gameObject.SetActive(false);
    }
    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }

}
