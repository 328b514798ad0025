/*
 * Drives a pooled enemy through battle: one of the Set*Enemy methods activates it, and the
 * matching Fill* method binds its EnemyData and loads its attack interval. After that,
 * UpdateBattle ticks crowd-control effects and the attack timer each frame. Damage lowers the HP
 * held in enemyData, which alone decides IsDead, and plays a short squash flash. Dead and the end
 * of Hide return the object to the ObjectPoolManager, while SetState(Deactivate) hides it and
 * unparents it.
 */
using System.Collections;
using UnityEngine;

public class EnemyModel : BattleModelBase
{
	private EnemyState _stateEnemy;

	public int level;

	private bool useSkill;

	public BattleManager.EnemyData enemyData;

	private Coroutine scaleCoroutine;

	private double burnDamage;

	/// <summary>
	/// Scale that the damage flash restores; zero means unset, in which case ReceiveDamage takes
	/// the current localScale instead.
	/// </summary>
	public Vector3 orgScale = Vector3.zero;

	public EnemyState State => _stateEnemy;

	public virtual void SetEnemy(int dbNum)
	{
		SetModel(dbNum);
		_modelType = EBattleModelType.Enemy;
		_modelIndex = 1;
		SetState(EnemyState.Activate);
		orgScale = Defines.DEFAULT_ENEMY_SPINE_SCALE;
	}

	public virtual void SetRaidEnemy(int dbNum)
	{
		SetModel(dbNum);
		_modelType = EBattleModelType.Enemy;
		_modelIndex = 1;
		SetState(EnemyState.Activate);
		orgScale = Defines.DEFAULT_ENEMY_SPINE_SCALE;
	}

	public virtual void SetForgottenDungeonEnemy(int dbNum)
	{
		SetModel(dbNum);
		_modelType = EBattleModelType.Enemy;
		_modelIndex = 1;
		SetState(EnemyState.Activate);
		orgScale = Defines.DEFAULT_ENEMY_SPINE_SCALE;
	}

	public virtual void SetBifBossEnemy(int dbNum)
	{
		SetModel(dbNum);
		_modelType = EBattleModelType.Enemy;
		_modelIndex = 1;
		SetState(EnemyState.Activate);
		orgScale = Defines.DEFAULT_ENEMY_SPINE_SCALE;
	}

	/// <summary>
	/// Deactivate also calls SetParent(null), so a pooled enemy stops following whatever hierarchy
	/// it was attached to.
	/// </summary>
	public void SetState(EnemyState state)
	{
		_stateEnemy = state;
		switch (state)
		{
		case EnemyState.Activate:
			base.gameObject.SetActive(true);
			break;
		case EnemyState.Deactivate:
			base.gameObject.SetActive(false);
			base.transform.SetParent(null);
			break;
		}
	}

	/// <summary>
	/// The timer starts at the full interval, so the first attack comes one whole attackSpeed after
	/// filling; the raid, forgotten and bif variants below do the same using their own data tables.
	/// </summary>
	public void FillData(BattleManager.EnemyData data_)
	{
		MONSTER_DATA monsterData = MonoSingleton<DataManager>.Instance.GetMonsterData(DBNum);
		enemyData = data_;
		_data.attackTime = monsterData.attackSpeed;
		_data.attackTimer = _data.attackTime;
	}

	public void FillRaidData(BattleManager.EnemyData data_)
	{
		RAID_BOSS_DATA raidBossData = MonoSingleton<DataManager>.Instance.GetRaidBossData(DBNum);
		enemyData = data_;
		_data.attackTime = raidBossData.attackSpeed;
		_data.attackTimer = _data.attackTime;
	}

	public void FillForgottenData(BattleManager.EnemyData data_)
	{
		FORGOTTEN_DUNGEON_BOSS_DATA forgottenDungeonBossData = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(DBNum);
		enemyData = data_;
		_data.attackTime = forgottenDungeonBossData.attackSpeed;
		_data.attackTimer = _data.attackTime;
	}

	public void FillBifBossData(BattleManager.EnemyData data_)
	{
		BIF_BOSS_DATA bifBossData = MonoSingleton<DataManager>.Instance.GetBifBossData(DBNum);
		enemyData = data_;
		_data.attackTime = bifBossData.attackSpeed;
		_data.attackTimer = _data.attackTime;
	}

	public override void UpdateBattle(float dt)
	{
		base.UpdateBattle(dt);
		bool stunned = false;
		// CC kinds by ccData.num are 3 burn, 1 stun and 2 slow; any other kind has no effect here.
		// Each slow halves dt again, so two slows quarter it. A stun stops attacks, but burns
		// still tick.
		for (int i = 0; i < enemyData.ccList.Count; i++)
		{
			CC_DATA ccData = MonoSingleton<DataManager>.Instance.GetCCData(enemyData.ccList[i].ccDBNum);
			if (ccData.num == 3)
			{
				BattleManager.CCData cc = enemyData.ccList[i];
				// A burn applies a tick only while the truncated remainTime plus the ticks counted
				// so far differs from the table duration.
				if ((int)cc.remainTime + cc.count != ccData.duration)
				{
					cc.count++;
					// Burn damage is a percent of max HP minus mr, floored at 1. For example,
					// maxHP 1000, value 5 and mr 20 give 30; with mr 60 the result of -10 becomes
					// 1.
					burnDamage = enemyData.maxHP * ccData.value / 100 - enemyData.mr;
					if (burnDamage < 1.0)
					{
						burnDamage = 1.0;
					}
					enemyData.currentHP -= burnDamage;
					MonoSingleton<BattleManager>.Instance._battleUI.EnemyReceiveDamage(burnDamage, EAttackType.Dot, false, false, -1);
				}
			}
			if (ccData.num == 1)
			{
				stunned = true;
			}
			if (ccData.num == 2)
			{
				dt *= 0.5f;
			}
		}
		if (!stunned)
		{
			_data.attackTimer -= dt;
			if (_data.attackTimer <= 0f)
			{
				// Adding the interval instead of resetting keeps the overshoot: with attackTime
				// 1.0, a timer at -0.1 becomes 0.9. At most one attack fires per frame.
				_data.attackTimer += _data.attackTime;
				Attack();
			}
		}
	}

	public override void Dead()
	{
		MonoSingleton<ObjectPoolManager>.Instance.ReturnEnemy(this);
	}

	public override void ReceiveDamage(double damage)
	{
		enemyData.currentHP -= damage;
		// HP is clamped at zero, so IsDead and the UI never see a negative value.
		if (enemyData.currentHP <= 0.0)
		{
			enemyData.currentHP = 0.0;
		}
		if (!IsDead())
		{
			if (orgScale == Vector3.zero)
			{
				orgScale = base.transform.localScale;
			}
			// Stopping any running flash leaves only one coroutine writing the scale.
			if (scaleCoroutine != null)
			{
				StopCoroutine(scaleCoroutine);
			}
			scaleCoroutine = StartCoroutine(ScaleCoroutine());
		}
	}

	private IEnumerator ScaleCoroutine()
	{
		Vector3 scale = orgScale;
		// Squeezes the width to 90% for 0.05 seconds, then restores the saved scale.
		base.transform.localScale = new Vector3(scale.x * 0.9f, scale.y, scale.z);
		yield return new WaitForSeconds(0.05f);
		base.transform.localScale = scale;
	}

	public override float GetAttackTag()
	{
		return 0f;
	}

	public override float GetSkillTag(int skillDBNum)
	{
		return 0f;
	}

	public override bool IsDead()
	{
		return enemyData.currentHP <= 0.0;
	}

	public virtual float GetHeight()
	{
		MONSTER_DATA monsterData = MonoSingleton<DataManager>.Instance.GetMonsterData(DBNum);
		return monsterData.height;
	}

	public void UseSkill()
	{
		useSkill = true;
		StartCoroutine(SkillCoroutine());
	}

	public IEnumerator SkillCoroutine()
	{
		// Waits the game-script "SkillCasting" value, parsed as seconds. If StopSkill runs during
		// that wait it clears useSkill, and the skill is not cast.
		yield return new WaitForSeconds(float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SkillCasting")));
		if (useSkill)
		{
			MonoSingleton<BattleManager>.Instance.EnemySkill(DBNum);
		}
	}

	public void StopSkill()
	{
		useSkill = false;
	}

	public virtual void Pause()
	{
	}

	public void Hide()
	{
		base.gameObject.SetActive(true);
		StartCoroutine(HideCoroutine());
	}

	private IEnumerator HideCoroutine()
	{
		yield return null;
		float targetTime = 0.25f;
		float time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			// Over 0.25 seconds the width shrinks from 1 to 0 and the height grows from 1 to 1.5,
			// with z scale set to 0 throughout. After one more frame, Dead returns the enemy to
			// the pool.
			base.transform.localScale = new Vector3(1f - time / targetTime, 1f + time / targetTime * 0.5f, 0f);
			if (time >= targetTime)
			{
				break;
			}
			yield return null;
		}
		base.transform.localScale = new Vector3(0f, 1f + time / targetTime * 0.5f, 0f);
		yield return null;
		Dead();
	}
}
