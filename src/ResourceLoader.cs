using UnityEngine;

/// <summary>
/// Loads prefabs from Resources: UI and effect prefabs from "Prefab/<name>", monsters and bosses
/// from "Prefab/Monster/<index>", named by the Index column of their table row.
/// </summary>
public class ResourceLoader : MonoSingleton<ResourceLoader>
{
    /// <summary>
    /// Called once at start-up; the loader is kept across scene loads, as DataManager is.
    /// </summary>
    public void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public GameObject LoadPrefab(string name)
    {
        return Resources.Load("Prefab/" + name) as GameObject;
    }

    public GameObject LoadEnemy(int dbnum)
    {
        return LoadMonster(MonoSingleton<DataManager>.Instance.GetMonsterData(dbnum).index);
    }

    public GameObject LoadRaidBoss(int dbnum)
    {
        return LoadMonster(MonoSingleton<DataManager>.Instance.GetRaidBossData(dbnum).index);
    }

    public GameObject LoadForgottenDungeonBoss(int dbnum)
    {
        return LoadMonster(MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(dbnum).index);
    }

    public GameObject LoadBifBossData(int dbnum)
    {
        return LoadMonster(MonoSingleton<DataManager>.Instance.GetBifBossData(dbnum).index);
    }

    GameObject LoadMonster(string index)
    {
        return Resources.Load("Prefab/Monster/" + index) as GameObject;
    }
}
