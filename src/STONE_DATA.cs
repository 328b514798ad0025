/// <summary>
/// A row with a stone number and a min and a max value.
/// </summary>
public class STONE_DATA
{
    public int stone;
    public int min;
    public int max;
}
