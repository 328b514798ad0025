/// <summary>
/// Plain data rows: LEVEL_DATA pairs a level with a gold amount, and SKILL_DATA holds one skill's
/// values, timing, cost and display text.
/// </summary>
public class LEVEL_DATA
{
    public int level;
    public double gold;
}

public class SKILL_DATA
{
    public int num;
    public int skillID;
    public int skillLevel;

    public int ccNum;
    public ESkillStat skillStat;
    public float value;
    public ESkillTarget target;
    public float skillDuration;
    public int manyAtk;
    public float coolTime;
    public int sp;

    public string name;
    public string description;
    public string iconImage;
}
