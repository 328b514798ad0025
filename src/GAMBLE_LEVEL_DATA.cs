public class GAMBLE_LEVEL_DATA
{
    public int level;
    /// <summary>
    /// Exp that fills this gamble level.
    /// </summary>
    public double exp;
}
