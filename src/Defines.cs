using UnityEngine;

/// <summary>
/// Shared constants of the UI and the battle view.
/// </summary>
public class Defines
{
	/// <summary>
	/// Name colours of physical (AD) and magic (MD) heroes; the equipment popup also uses MD for
	/// "usable" and AD for "not usable".
	/// </summary>
	public static readonly Color COLOR_AD = new Color(1f, 90f / 255f, 60f / 255f, 1f);
	public static readonly Color COLOR_MD = new Color(80f / 255f, 170f / 255f, 1f, 1f);

	/// <summary>
	/// Scale an enemy returns to after its hit shake; HideCoroutine also shrinks from 1.
	/// </summary>
	public static readonly Vector3 DEFAULT_ENEMY_SPINE_SCALE = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Text keys of the raid boss and stone grade names; grade 1 is the first entry.
	/// </summary>
	public static readonly string[] TEXT_RAID_BOSS_GRADE = new string[] {
		"RaidBossGrade1",
		"RaidBossGrade2",
		"RaidBossGrade3",
		"RaidBossGrade4",
		"RaidBossGrade5",
		"RaidBossGrade6",
	};
}
