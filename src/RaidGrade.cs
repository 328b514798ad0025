/// <summary>
/// Raid grades run from White at 1 to Black at 8; Count equals Black (8), and None is 9.
/// </summary>
public enum RaidGrade
{
    White = 1,
    Yellow,
    Orange,
    Pink,
    Red,
    Purple,
    Navy,
    Black,

    None,
    Count = Black,
}
