/// <summary>
/// One tip: a number and its description text.
/// </summary>
public class TIP_DATA
{
    public int num;
    public string description;
}
