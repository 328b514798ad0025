/// <summary>
/// One skill row: the stat and target it affects, a float value and ratio, and a description.
/// </summary>
public class PLAY_MODE_SKILL_DATA
{
    public int num;
    public ESkillStat type;
    public ESkillTarget target;
    public float value;
    public float ratio;
    public string description;
}
