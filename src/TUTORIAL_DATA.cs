public class TUTORIAL_DATA
{
    public int num;
    /// <summary>
    /// Spelled as the callers spell it.
    /// </summary>
    public string desription;
}
