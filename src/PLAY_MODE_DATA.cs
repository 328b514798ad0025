/// <summary>
/// A row pairing a level with a stage number.
/// </summary>
public class PLAY_MODE_DATA
{
    public int level;
    public int stage;
}
