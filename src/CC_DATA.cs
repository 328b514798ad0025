/// <summary>
/// One effect row: a skill stat changed by a value for a duration, with name and description text.
/// </summary>
public class CC_DATA
{
    public int num;
    public int duration;
    public ESkillStat skillStat;
    public int value;
    public string name;
    public string description;
}
