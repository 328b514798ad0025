/// <summary>
/// A row holding only a grade number, read from the Grade column.
/// </summary>
public class GRADE_UP_DATA
{
    public int grade;
}
