using UnityEngine;

/// <summary>
/// Passive-skill or relic values summed per target and stat. Each Init replaces the contents, and
/// operator + gives a new total of two.
/// </summary>
public class SkillStat
{
    private int[,] _value = new int[(int)ESkillTarget.None + 1, (int)ESkillStat.None + 1];
    private bool _relic;

    /// <summary>
    /// Marks the total as relic data; the mark is carried through operator +.
    /// </summary>
    public void SetRelic(bool relic)
    {
        _relic = relic;
    }

    /// <summary>
    /// The hero's passive skills (P_Skill table) whose slot is unlocked: slot n unlocks when the
    /// higher of level and soul level reaches the GameScript value P_Skill{n}Lv.
    /// </summary>
    public void Init(uint characterId)
    {
        Clear();
        CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterId);
        CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
        int level = Mathf.Max((int)info.soulLevelValue, (int)info.levelValue);

        for (int i = 0; i < data.passiveSkill.Length; i++)
        {
            // Empty slots hold 0 or -1.
            if (data.passiveSkill[i] <= 0)
                continue;

            int unlockLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("P_Skill" + (i + 1) + "Lv"));
            if (level >= unlockLevel)
                AddPassive(data.passiveSkill[i]);
        }
    }

    /// <summary>
    /// One owned relic: value + (level - 1) * valueRatio, truncated, under the relic's target and
    /// stat.
    /// </summary>
    public void InitRelic(int relicDbNum)
    {
        Clear();
        RELIC_DATA data = MonoSingleton<DataManager>.Instance.GetRelicData(relicDbNum);
        Relic relic = UserDataAccessor.currentUser.relicList.Find(r => r.dbNum == relicDbNum);
        _value[(int)data.target, (int)data.type] += (int)((int)data.value + ((int)relic.levelValue - 1) * data.valueRatio);
    }

    /// <summary>
    /// The enemy's passive skills, read from the table of the battle being fought, as
    /// BattleManager.EnemyAttack picks it.
    /// </summary>
    public void InitEnemy(int dbnum)
    {
        Clear();
        BattleManager battleManager = MonoSingleton<BattleManager>.Instance;
        DataManager dataManager = MonoSingleton<DataManager>.Instance;
        int[] passiveSkill;

        if (battleManager.IsBossRaid())
            passiveSkill = dataManager.GetRaidBossData(dbnum).passiveSkill;
        else if (battleManager.IsForgottenDungeon())
            passiveSkill = dataManager.GetForgottenDungeonBossData(dbnum).passiveSkill;
        else if (battleManager.IsBifSlave())
            passiveSkill = dataManager.GetBifBossData(dbnum).passiveSkill;
        else
            passiveSkill = dataManager.GetMonsterData(dbnum).passiveSkill;

        for (int i = 0; i < passiveSkill.Length; i++)
        {
            if (passiveSkill[i] > 0)
                AddPassive(passiveSkill[i]);
        }
    }

    public int GetValue(ESkillTarget target, ESkillStat stat)
    {
        return _value[(int)target, (int)stat];
    }

    public static SkillStat operator +(SkillStat a, SkillStat b)
    {
        SkillStat sum = new SkillStat();
        sum._relic = a._relic || b._relic;
        for (int i = 0; i < sum._value.GetLength(0); i++)
        {
            for (int j = 0; j < sum._value.GetLength(1); j++)
            {
                sum._value[i, j] = a._value[i, j] + b._value[i, j];
            }
        }
        return sum;
    }

    private void AddPassive(int passiveDBNum)
    {
        PASSIVE_DATA pd = MonoSingleton<DataManager>.Instance.GetPassiveData(passiveDBNum);
        _value[(int)pd.target, (int)pd.skillStat] += pd.value;
    }

    private void Clear()
    {
        System.Array.Clear(_value, 0, _value.Length);
    }
}
