/// <summary>
/// One passive row: the skill id and level it belongs to, an icon, a cc row number, the stat it
/// changes with its value and target, and text.
/// </summary>
public class PASSIVE_DATA
{
    public int num;
    public int skillID;
    public int skillLevel;
    public string iconImage;
    public int ccNum;
    public ESkillStat skillStat;
    public int value;
    public ESkillTarget target;
    public string name;
    public string description;
}
