using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle header: what is being fought, the stage and wave or the boss of the current mode.
/// </summary>
public class StageInfoUI : MonoBehaviour
{
    public Text textStage;
    public Text textWave;

    /// <summary>
    /// Field name and stage number, then the wave out of the field's wave count, e.g. "3/5".
    /// </summary>
    public void SetStage(int stage, int wave)
    {
        FIELD_DATA fieldData = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum(stage));

        textStage.text = fieldData.name + " " + stage;
        textWave.text = wave + "/" + fieldData.waveCount;
    }

    public void SetRaidStage(int raidBossDBNum)
    {
        RAID_BOSS_DATA data = MonoSingleton<DataManager>.Instance.GetRaidBossData(raidBossDBNum);

        textStage.text = data.name;
        textWave.text = string.Empty;
    }

    public void SetForgottenDungeon(int floor)
    {
        textStage.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_190"), floor);
        textWave.text = string.Empty;
    }

    public void SetBifBoss(int bifBossIndex)
    {
        BIF_BOSS_DATA data = MonoSingleton<DataManager>.Instance.GetBifBossData(bifBossIndex);

        textStage.text = data.name;
        textWave.text = string.Empty;
    }
}
