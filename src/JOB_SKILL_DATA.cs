/// <summary>
/// One row per job and level: a value with its name and description text.
/// </summary>
public class JOB_SKILL_DATA
{
    public EJob job;
    public int level;
    public int value;
    public string name;
    public string description;
}
