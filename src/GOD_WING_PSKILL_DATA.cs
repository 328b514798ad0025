public class GOD_WING_PSKILL_DATA
{
    public int level;
    public int value;
    /// <summary>
    /// Feathers needed to reach this level.
    /// </summary>
    public double exp;
}
