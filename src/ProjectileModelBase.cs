using UnityEngine;

/// <summary>
/// A pooled projectile; ObjectPoolManager reuses the inactive ones of the same type.
/// </summary>
public class ProjectileModelBase : MonoBehaviour
{
	public EProjectileType type = EProjectileType.None;

	public virtual void Initialize(Vector3 startPos_)
	{
		gameObject.SetActive(true);
		transform.position = startPos_;
	}
}
