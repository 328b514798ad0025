/*
 * Keeps reusable game objects (regular enemies, damage models, projectiles, items and effects) in
 * lists, so they are hidden or marked inactive instead of destroyed. Each Pop method scans its
 * list for an inactive entry of the requested kind. It returns the first one it finds, or else
 * instantiates a prefab through ResourceLoader, registers the new object and returns it. Return
 * methods only flip a state or the active flag, so the object stays in its list for the next Pop.
 * Bosses are always created fresh and are only collected for bulk destruction. RelaseResource and
 * ReturnAllEnemy destroy the objects and clear the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

//Use to manage every objects that create or destroy(Like a pool)
public class ObjectPoolManager : MonoSingleton<ObjectPoolManager> {
	
	public Transform _nodeParent;
	public GameObject _enemyObject;

	/// <summary>
	/// Regular enemies, matched for reuse by the index of their monster data and their EnemyState
	/// rather than by their GameObject's active flag.
	/// </summary>
	List<EnemyModel> _enemyPool = new List<EnemyModel>();
	/// <summary>
	/// Raid, forgotten dungeon and bif bosses all go into this one list; it is never searched for
	/// reuse, only walked by ReturnAllEnemy to destroy them.
	/// </summary>
	List<EnemyModel> _raidBossPool = new List<EnemyModel>();
	List<DamageModel> _damagePool = new List<DamageModel>();
	List<ProjectileModelBase> _projectilePool = new List<ProjectileModelBase>();

	/// <summary>
	/// Items, reused when their GameObject is inactive.
	/// </summary>
	List<ItemModel> _itemList = new List<ItemModel>();

	List<EffectBase> _effectList = new List<EffectBase>();

	//EnemyModel.cs

	public EnemyModel PopEnemy(int dbnum, BattleManager.EnemyData enemyData) {
		MONSTER_DATA data = DataManager.Instance.GetMonsterData(dbnum);
		for (int i = 0; i < _enemyPool.Count; i++) {
			MONSTER_DATA pooledData = DataManager.Instance.GetMonsterData(_enemyPool[i].DBNum);
			// The pooled entry matches when the index from its own DBNum's monster data equals the
			// index of the requested data and it is deactivated; the first match is reactivated,
			// reassigned to dbnum and refilled with enemyData.
			if (pooledData.index.Equals(data.index) && _enemyPool[i].State == EnemyState.Deactivate) {
				EnemyModel pooledEnemy = _enemyPool [i];
				pooledEnemy.SetState(EnemyState.Activate);
				pooledEnemy.SetEnemy(dbnum);
				pooledEnemy.FillData(enemyData);
				return pooledEnemy;
			}
		}
		// With no reusable match, the enemy prefab is instantiated and an EnemyGardenModel
		// component is added at runtime before the model is set up and pooled.
		GameObject e = Instantiate(ResourceLoader.Instance.LoadEnemy(dbnum));
		EnemyModel enemyModel = e.AddComponent<EnemyGardenModel>();
		enemyModel.SetEnemy(dbnum);
		enemyModel.FillData(enemyData);
		_enemyPool.Add(enemyModel);
		
		return enemyModel;
	}

	/// <summary>
	/// Always instantiates a new boss; nothing in _raidBossPool is reused.
	/// </summary>
	public EnemyModel PopRaidBoss(int dbnum, BattleManager.EnemyData enemyData) {
		RAID_BOSS_DATA raidBoss = DataManager.Instance.GetRaidBossData(dbnum);
		GameObject e = Instantiate(ResourceLoader.Instance.LoadRaidBoss(dbnum));
		EnemyModel enemyModel = e.AddComponent<EnemyGardenModel>();
		enemyModel.SetRaidEnemy(dbnum);
		enemyModel.FillRaidData(enemyData);
		_raidBossPool.Add(enemyModel);

		return enemyModel;
	}

	public EnemyModel PopForgottenDungeonBoss(int dbnum, BattleManager.EnemyData enemyData) {
		FORGOTTEN_DUNGEON_BOSS_DATA bossData = DataManager.Instance.GetForgottenDungeonBossData(dbnum);
		GameObject e = Instantiate(ResourceLoader.Instance.LoadForgottenDungeonBoss(dbnum));
		EnemyModel enemyModel = e.AddComponent<EnemyGardenModel>();
		enemyModel.SetForgottenDungeonEnemy(dbnum);
		enemyModel.FillForgottenData(enemyData);
		_raidBossPool.Add(enemyModel);

		return enemyModel;
	}

	public EnemyModel PopBifBoss(int dbnum, BattleManager.EnemyData enemyData) {
		BIF_BOSS_DATA bossData = DataManager.Instance.GetBifBossData(dbnum);
		GameObject e = Instantiate(ResourceLoader.Instance.LoadBifBossData(dbnum));
		EnemyModel enemyModel = e.AddComponent<EnemyGardenModel>();
		enemyModel.SetBifBossEnemy(dbnum);
		enemyModel.FillBifBossData(enemyData);
		_raidBossPool.Add(enemyModel);

		return enemyModel;
	}

	public List<EnemyModel> GetEnemyPool() {
		return _enemyPool;
	}

	/// <summary>
	/// Only marks the enemy deactivated; it stays in _enemyPool so PopEnemy can hand it out again.
	/// </summary>
	public void ReturnEnemy(EnemyModel enemy) {
		enemy.SetState(EnemyState.Deactivate);
	}

	public void ReturnAllEnemy() {
		for (int i = 0; i < _enemyPool.Count; i++) {
			// Unity's overloaded null check also skips entries whose objects were already
			// destroyed elsewhere.
			if(_enemyPool [i] != null)
			{
				Destroy(_enemyPool [i].gameObject);
			}
		}

		for(int i=0; i<_raidBossPool.Count; i++)
		{
			if(_raidBossPool [i] != null)
			{
				Destroy(_raidBossPool [i].gameObject);
			}
		}

		// The lists are cleared only after both loops, so no destroyed object stays registered for
		// reuse.
		_enemyPool.Clear();
		_raidBossPool.Clear();
	}

	//DamageModel.cs
	public DamageModel PopDamageModel() {
		for(int i=0; i<_damagePool.Count; i++)
		{
			// Damage models are reused by their ObjectPoolState, not by the GameObject's active
			// flag.
			if(_damagePool [i].State == ObjectPoolState.Deactivate)
			{
				DamageModel damageModel = _damagePool [i];
				damageModel.SetState(ObjectPoolState.Activate);
				return damageModel;
			}
		}

		GameObject prefab = ResourceLoader.Instance.LoadPrefab("DamageModel");
		GameObject obj = Instantiate(prefab);
		DamageModel model = obj.GetComponent<DamageModel>();
		_damagePool.Add(model);

		return model;
	}

	public void ReturnDamageModel(DamageModel damageModel) {
		damageModel.SetState(ObjectPoolState.Deactivate);
	}

	public void RelaseResource(){
		// Effects, enemies, items and damage models are destroyed in that order, and their lists
		// are emptied.
		ReturnAllEffect ();
		ReturnAllEnemy ();

		for(int i=0; i<_itemList.Count; i++)
		{
			Destroy(_itemList[i].gameObject);
		}
		_itemList.Clear();

		for (int i = 0; i < _damagePool.Count; i++) {
			Destroy (_damagePool [i].gameObject);
		}
		_damagePool.Clear ();
	}

	//ProjectileModelBase.cs
	public ProjectileModelBase PopProjectile(EProjectileType type) {
		for(int i=0; i<_projectilePool.Count; i++)
		{
			// A match needs the same type and an inactive GameObject; it is returned as found,
			// without being activated here.
			if(type == _projectilePool[i].type && _projectilePool[i].gameObject.activeSelf == false)
			{
				return _projectilePool [i];
			}
		}

		ProjectileModelBase model = null;

		// Only MageAttack has a prefab. Any other type leaves model null, so null is returned and
		// nothing is added to the pool.
		switch (type) {
		case EProjectileType.MageAttack:
			GameObject obj = Instantiate(ResourceLoader.Instance.LoadPrefab("MageProjectile"));
			model = obj.GetComponent<ProjectileModelBase>();
			break;
		case EProjectileType.None:
			break;
		default:
			break;
		}

		// Unity's bool conversion of the component, false when model is null.
		if(model)
		{
			model.type = type;
			// New projectiles are parented under _nodeParent with unit scale.
			model.transform.SetParent(_nodeParent);
			model.transform.localScale = Vector3.one;
			_projectilePool.Add(model);
		}

		return model;
	}

	public void ReturnProjectile(GameObject projectile) {
		projectile.SetActive(false);
	}
	
	public ItemModel PopItem() {
		for (int i = 0; i < _itemList.Count; i++) {
			if(_itemList[i].gameObject.activeSelf == false)
			{
				_itemList[i].gameObject.SetActive(true);
				return _itemList [i];
			}
		}

		GameObject obj = Instantiate(ResourceLoader.Instance.LoadPrefab("ItemModel"));
		ItemModel item = obj.GetComponent<ItemModel>();
		_itemList.Add(item);

		return item;
	}

	public void ReturnItem(ItemModel model) {
		model.gameObject.SetActive(false);
	}

	/// <summary>
	/// Items are not hidden directly here; AcquireItem is called on every item whose GameObject is
	/// still active.
	/// </summary>
	public void ReturnAllItem() {
		for(int i=0; i<_itemList.Count; i++)
		{
			if(_itemList[i].gameObject.activeSelf == true)
			{
				_itemList [i].AcquireItem();
			}
		}
	}

	//EffectBase.cs

	public EffectBase PopEffect(EEffectType type) {
		for(int i=0; i<_effectList.Count; i++)
		{
			// Effects match on type and an inactive GameObject, and are returned without being
			// activated.
			if(_effectList[i].type == type && _effectList[i].gameObject.activeSelf == false)
			{
				return _effectList [i];
			}
		}

		GameObject obj = null;
		switch (type) {
		case EEffectType.WarriorHit:
			obj = Instantiate(ResourceLoader.Instance.LoadPrefab("EffectWarrior"));
			break;
		case EEffectType.MageHit:
			obj = Instantiate(ResourceLoader.Instance.LoadPrefab("EffectMage"));
			break;
		case EEffectType.RangerHit:
			obj = Instantiate(ResourceLoader.Instance.LoadPrefab("EffectRanger"));
			break;
		case EEffectType.None:
			break;
		default:
			break;
		}

		EffectBase model = obj.GetComponent<EffectBase>();
		model.type = type;
		_effectList.Add(model);

		return model;
	}

	public void ReturnEffect(EffectBase model) {
		model.gameObject.SetActive(false);
		// Besides being hidden, the effect is reparented under this manager's transform.
		model.transform.SetParent(transform);
	}

	public void ReturnAllEffect() {
		for(int i=0; i<_effectList.Count; i++)
		{
			Destroy(_effectList[i].gameObject);
		}
		_effectList.Clear();
	}
}
