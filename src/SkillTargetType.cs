/// <summary>
/// Skill targets are allies or enemies; Count equals None, which is 2.
/// </summary>
public enum SkillTargetType
{
    TargetAlly = 0,
    TargetEnemy,

    None,
    Count = None,
}
