/*
 * Sound effect identifiers, numbered implicitly from Skill at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public enum SoundType
{
	Skill =0,
	AttackAD,
	AttackTap,
	Damage,
	Button,
	Success,
	NumberUp,
	GatchaResult,
	Fail,
    Close,
    AttackMD,
    Error,
    LevelUp,
    GainGold,
    SoundDoor,
    GoldBox,
    SquadIn,
    /// <summary>
    /// A separate member from LevelUp, because enum names are case-sensitive.
    /// </summary>
    levelup,
    UpgradeStone,
    Rebirth,
    SuccessPromotion,
    SkillUse,

    /// <summary>
    /// Takes the next implicit value, 22; the blank line adds nothing.
    /// </summary>
    Button3,
}
