/*
 * Projectile that marks its type as a mage attack after base initialization.
 */
using UnityEngine;

public class MageProjectileModel : ProjectileModelBase
{
	public override void Initialize(Vector3 startPos_)
	{
		base.Initialize(startPos_);
		type = EProjectileType.MageAttack;
	}
}
