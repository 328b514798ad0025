/// <summary>
/// A buff on a battle model: after tagTimer runs out it fires every invokeTime seconds,
/// invokeCount times. A class, so BattleModelBase.UpdateBuf changes the entry in its list.
/// </summary>
public class BufData
{
    public BufType type = BufType.None;
    public float tagTimer;
    public float invokeTimer;
    public float invokeTime;
    public int invokeCount;
}
