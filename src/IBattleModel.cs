/*
 * Contract for battle units: per-frame UpdateBattle(dt), attacks, skills, incoming hits, damage
 * and death checks.
 */
using UnityEngine;

public interface IBattleModel
{
	void UpdateBattle(float dt);
	void Attack();
	void Skill(int skillIndex);
	void Hitted(int damage, bool success, int modelIndex, EBattleModelType modelType);
	void ReceiveDamage(double damage);
	bool IsDead();
}
