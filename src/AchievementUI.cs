using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;

/// <summary>
/// Achievement list. Row i is Achievement table row i at the user's achievementLevel[i]; a level
/// needs value + valueRatio per level above 1 and rewards reward + rewardRatio per level above 1.
/// </summary>
public class AchievementUI : MonoBehaviour
{
    public Text[] textName = new Text[5];
    public Text[] textDescription = new Text[5];
    public Text[] textProgress = new Text[5];
    public Text[] textReward = new Text[5];
    /// <summary>
    /// Shown on the rows whose current level has been reached.
    /// </summary>
    public GameObject[] nodeComplete = new GameObject[5];

    public void ShowUI()
    {
        gameObject.SetActive(true);

        for (int i = 0; i < UserDataAccessor.currentUser.achievementLevel.Length; i++)
        {
            ACHIEVEMENT_DATA data = MonoSingleton<DataManager>.Instance.GetAchievementData(i);
            int level = UserDataAccessor.currentUser.achievementLevel[i];

            textName[i].text = data.name + " Lv." + level;
            textDescription[i].text = data.description;
            textProgress[i].text = TextSupport.ToCommaString(GetCurrentValue(data)) + "/" + TextSupport.ToCommaString(GetTargetValue(data, level));
            textReward[i].text = TextSupport.ToCommaString((int)data.reward + (int)data.rewardRatio * (level - 1));
            nodeComplete[i].SetActive(IsComplete(i));
        }
    }

    /// <summary>
    /// A done row's button claims its reward. The server answers with the levels, one higher for
    /// the row, and the ruby reward, which the battle's reward popup shows and credits.
    /// </summary>
    public void OnBtnReward(int index)
    {
        if (!IsComplete(index))
            return;

        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
        new LogEventRequest().SetEventKey("achievement_reward_get").SetEventAttribute("index", index).Send((response) =>
        {
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            if (!response.HasErrors)
            {
                ResponseAchievementRewardGet data = JsonUtility.FromJson<ResponseAchievementRewardGet>(response.ScriptData.JSON);
                UserDataAccessor.currentUser.achievementLevel = data.achievementLevel.ToArray();
                MonoSingleton<BattleManager>.Instance._battleUI.rewardReceivePopup.ShowRewardPopup(ShopCostType.Ruby, data.rewardCash);
                ShowUI();
                MonoSingleton<BattleManager>.Instance._battleUI.CheckAchievement();
            }
            else
            {
                MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.GetString("error"));
            }
        });
    }

    /// <summary>
    /// True when any achievement has reached its current level; BattleUI shows its notice then.
    /// </summary>
    public bool ExistAchievement()
    {
        for (int i = 0; i < UserDataAccessor.currentUser.achievementLevel.Length; i++)
        {
            if (IsComplete(i))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Levels above maxLv are finished achievements and never complete again.
    /// </summary>
    private bool IsComplete(int index)
    {
        ACHIEVEMENT_DATA data = MonoSingleton<DataManager>.Instance.GetAchievementData(index);
        int level = UserDataAccessor.currentUser.achievementLevel[index];

        if (level > (int)data.maxLv)
            return false;

        return GetCurrentValue(data) >= GetTargetValue(data, level);
    }

    private int GetTargetValue(ACHIEVEMENT_DATA data, int level)
    {
        return (int)data.value + (int)data.valueRatio * (level - 1);
    }

    /// <summary>
    /// Soul is the lifetime magi total and Magi the lifetime feather total, as UserData keeps them.
    /// </summary>
    private double GetCurrentValue(ACHIEVEMENT_DATA data)
    {
        switch (data.achievementType)
        {
            case EAchievementType.HighStage:
                return (int)UserDataAccessor.currentUser.maxStageValue;
            case EAchievementType.SumStage:
                return (int)UserDataAccessor.currentUser.currentStageValue;
            case EAchievementType.Soul:
                return UserDataAccessor.currentUser.totalAcquireMagi;
            case EAchievementType.Magi:
                return UserDataAccessor.currentUser.totalAcquireFeatherValue;
            case EAchievementType.SoulLv:
                int maxSoulLevel = 0;
                for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
                {
                    maxSoulLevel = Mathf.Max(maxSoulLevel, (int)UserDataAccessor.currentUser.characterList[i].soulLevelValue);
                }
                return maxSoulLevel;
        }
        return 0;
    }
}
