/// <summary>
/// One story line: its number, the stage it belongs to, its text and an image index.
/// </summary>
public class STORY_DATA
{
    public int num;
    public int stage;
    public string text;
    public int imageIndex;
}
