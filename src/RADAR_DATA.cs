public class RADAR_DATA
{
    public int level;
    public int exp;
    /// <summary>
    /// Filled from the columns "1" to "8".
    /// </summary>
    public int[] rate = new int[8];
}
