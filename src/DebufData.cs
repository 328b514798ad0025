/// <summary>
/// A debuff on a battle model, timed as BufData: a start delay (tagTimer), then invokeCount hits
/// every invokeTime seconds.
/// </summary>
public class DebufData
{
    public DebufType type = DebufType.None;
    public float tagTimer;
    public float invokeTimer;
    public float invokeTime;
    public int invokeCount;
}
