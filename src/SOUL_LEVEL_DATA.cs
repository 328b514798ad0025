/// <summary>
/// A row giving the soul amount, as a double, for one level.
/// </summary>
public class SOUL_LEVEL_DATA
{
    public int level;
    public double soul;
}
