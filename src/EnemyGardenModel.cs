using UnityEngine;

/// <summary>
/// The enemy model put on every spawned monster and boss. Its attack plays the attack animation and
/// hits the squad through BattleManager.EnemyAttack.
/// </summary>
public class EnemyGardenModel : EnemyModel
{
	private bool _attacking;

	public override void Attack()
	{
		base.Attack();
		_attacking = true;
		MonoSingleton<BattleManager>.Instance.EnemyAttack(DBNum);
		_attacking = false;
	}

	/// <summary>
	/// BattleManager pauses the enemy while a skill is cast. When the pause comes from this enemy's
	/// own attack (EnemyAttack's skill roll), the skill is its own: it plays the skill animation and
	/// casts it through UseSkill. A pause for a squad skill only waits for Idle.
	/// </summary>
	public override void Pause()
	{
		if (_attacking)
		{
			RunAnimation(skillAni, false);
			UseSkill();
		}
	}
}
