/// <summary>
/// Skills that the code treats by name; each value is the skill's table number (SKILL_DATA.skillID).
/// </summary>
public enum ESkillID
{
	Shield = 1,
	SpearBreak = 2,
	SwitchStance = 3,
	Huha = 4,
	Dark = 5,
	Spirit = 14,
}
