/// <summary>
/// One item record with a number, string index, name and description, and no logic.
/// </summary>
public class ITEM_DATA
{
    public int num;
    public string index;
    public string name;
    public string description;
}
