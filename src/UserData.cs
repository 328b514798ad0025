/*
 * Defines the serializable parts of a player's saved profile. Several classes keep each guarded
 * number twice: a private [SerializeField] field that Unity's JsonUtility writes and reads, and a
 * public [NonSerialized] Obscured copy used at runtime. Load copies the plain fields into the
 * Obscured copies after parsing, and PrepareSave copies them back before writing, so a change made
 * to an Obscured value is lost unless PrepareSave runs before saving. The LoadTime methods convert
 * stored timestamps in place with TimeSupport.ConvertJSTimeToUnity, so each should run once per
 * load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class Setting
{
    public bool bgSound;
    public bool effectSound;
    public bool visualEffect;
    public bool frameDown;
    public bool skillEffect;

    /// <summary>
    /// Every option starts on except frameDown. The constructor is private, so code outside the
    /// class cannot create one with new.
    /// </summary>
    private Setting()
    {
        bgSound = true;
        effectSound = true;
        visualEffect = true;
        frameDown = false;
        skillEffect = true;
    }
}

[System.Serializable]
public class EquipmentInfo
{
    public uint id;
    [NonSerialized]
    public ObscuredInt dbnumValue;
    [SerializeField]
    int dbnum;
    [NonSerialized]
    public ObscuredInt upgradeValue;
    [SerializeField]
    int upgrade;
    public uint equippedCharacter;


    /// <summary>
    /// Only the plain fields are set, so a fresh entry has dbnum -1 but dbnumValue 0 until Load
    /// runs; calling PrepareSave first would write 0 over the -1.
    /// </summary>
    public EquipmentInfo()
    {
        id = 0;
        dbnum = -1;
        upgrade = 0;
        equippedCharacter = 0;
    }

    public void Load()
    {
        dbnumValue = dbnum;
        upgradeValue = upgrade;
    }

    public void PrepareSave()
    {
        dbnum = dbnumValue;
        upgrade = upgradeValue;
    }
}

[System.Serializable]
public class ForgottenDungeonInfo
{
    [SerializeField]
    int maxFloor;
    [NonSerialized]
    public ObscuredInt maxFloorValue;
    [SerializeField]
    int currentFloor;
    [NonSerialized]
    public ObscuredInt currentFloorValue;
    public long resetTime;
    [SerializeField]
    int resetCount;
    [NonSerialized]
    public ObscuredInt resetCountValue;

    /// <summary>
    /// Both the plain and Obscured forms are set, so a fresh record is consistent without Load.
    /// </summary>
    public ForgottenDungeonInfo()
    {
        maxFloor = 1;
        maxFloorValue = 1;
        currentFloor = 1;
        currentFloorValue = 1;
        resetTime = 0;
        resetCount = 0;
        resetCountValue = 0;
    }

    public void Load()
    {
        maxFloorValue = maxFloor;
        currentFloorValue = currentFloor;
        resetCountValue = resetCount;
    }

    /// <summary>
    /// Converts resetTime in place even when it is 0, unlike ShopPurchaseInfo and BifInfo, which
    /// skip zero times.
    /// </summary>
    public void LoadTime()
    {
        resetTime = TimeSupport.ConvertJSTimeToUnity(resetTime);
    }

    public void PrepareSave()
    {
        maxFloor = maxFloorValue;
        currentFloor = currentFloorValue;
        resetCount = resetCountValue;

    }
}

[System.Serializable]
public class Relic
{
    public int dbNum;
    [SerializeField]
    int level;
    [NonSerialized]
    public ObscuredInt levelValue;
    public bool isLock;

    /// <summary>
    /// levelValue is taken from level here, so a new relic starts consistent at level 1 without
    /// Load.
    /// </summary>
    public Relic()
    {
        dbNum = -1;
        level = 1;
        levelValue = level;
        isLock = false;
    }

    public void PrepareSave()
    {
        level = levelValue;
    }

    public void Load()
    {
        levelValue = level;
    }

}

[System.Serializable]
public class CharacterInfo
{
    public uint id;
    public int dbNum;
    [SerializeField]
    int level;
    [SerializeField]
    int soulLevel;
    public int grade;
    [SerializeField]
    int promotionExp;
    public int upgrade;

    [NonSerialized]
    public ObscuredInt soulLevelValue;
    [NonSerialized]
    public ObscuredInt levelValue;
    [NonSerialized]
    public ObscuredInt promotionExpValue;

    /// <summary>
    /// Six slots, filled with 0 by the constructor and by Load.
    /// </summary>
    public uint[] equipment = new uint[6];
    public int activeSkill;
    public float activeSkillTime;
    [SerializeField]
    int killCount;
    [NonSerialized]
    public ObscuredInt killCountValue;
    public bool isLock;

    public CharacterInfo()
    {
        activeSkill = -1;
        upgrade = 0;
        for (int i = 0; i < equipment.Length; i++)
        {
            equipment[i] = 0;
        }
        level = 1;
        levelValue = 1;

        soulLevel = 1;
        soulLevelValue = 1;
        promotionExp = 0;
        promotionExpValue = 0;

        activeSkillTime = 0;
        killCount = 0;
        killCountValue = 0;
        isLock = false;
    }

    public void Load()
    {
        soulLevelValue = soulLevel;
        levelValue = level;
        promotionExpValue = promotionExp;

        killCountValue = killCount;

        // Parsed JSON with an empty equipment array is replaced by six zeroed slots; a shorter
        // non-empty array is kept as it is.
        if (equipment.Length == 0)
        {
            equipment = new uint[6];
            for (int i = 0; i < equipment.Length; i++)
            {
                equipment[i] = 0;
            }
        }
    }

    public void PrepareSave()
    {
        soulLevel = soulLevelValue;
        level = levelValue;
        promotionExp = promotionExpValue;
        killCount = killCountValue;

    }

    /// <summary>
    /// Private fields of the source can be read here because both objects are the same class.
    /// Equipment is copied element by element into this object's own array, bounded by its length,
    /// so info.equipment needs at least as many entries; a 6-slot target and a 4-slot source throw
    /// at index 4.
    /// </summary>
    public void CopyValue(CharacterInfo info)
    {
        id = info.id;
        dbNum = info.dbNum;
        level = info.level;
        soulLevel = info.soulLevel;
        grade = info.grade;
        promotionExp = info.promotionExp;
        upgrade = info.upgrade;

        soulLevelValue = info.soulLevelValue;
        levelValue = info.levelValue;
        promotionExpValue = info.promotionExpValue;
        activeSkill = info.activeSkill;
        activeSkillTime = info.activeSkillTime;
        killCount = info.killCount;
        killCountValue = info.killCountValue;
        isLock = info.isLock;

        for (int i = 0; i < equipment.Length; i++)
        {
            equipment[i] = info.equipment[i];
        }

    }
}

/// <summary>
/// Lacks the [System.Serializable] attribute the other classes here carry, and has no Obscured
/// copies or Load and PrepareSave; all fields are plain public values.
/// </summary>
public class GuardianInfo
{
    public uint id;
    public int dbnum;
    public int level;

    public double exp;
    public string expStr;
    public int promotionExp;
    public int currentHP;
    public int upgrade;
    public int[] skillDBNum = new int[4];
    public int grade;
    public int[] passiveSkillDBNum = new int[4];
    public uint[] equipment = new uint[6];

    public GuardianInfo()
    {
        id = 0;
        dbnum = -1;
        level = 1;
        exp = 0;
        // expStr starts as the text of exp, which is "0".
        expStr = exp.ToString();
        currentHP = 0;
        upgrade = 0;

        promotionExp = 0;


        // Skill slots start at -1, while equipment slots start at 0.
        for (int i = 0; i < skillDBNum.Length; i++)
        {
            skillDBNum[i] = -1;
        }

        for (int i = 0; i < passiveSkillDBNum.Length; i++)
        {
            passiveSkillDBNum[i] = -1;
        }

        for (int i = 0; i < equipment.Length; i++)
        {
            equipment[i] = 0;
        }
    }

    /// <summary>
    /// Linear scan over the equipment slots; because new slots hold 0, IsEquipItem(0) returns true
    /// whenever any slot still holds 0.
    /// </summary>
    public bool IsEquipItem(uint itemID)
    {
        for (int i = 0; i < equipment.Length; i++)
        {
            if (equipment[i] == itemID)
                return true;
        }
        return false;
    }
}

[System.Serializable]
public class StageInfo
{
    public int fieldNum;
    public int currentWave;
    public bool receiveReward;
    public bool confirmCurrentWave;
    public long bossKillTime;


    public StageInfo()
    {
        // A new stage record starts at field 0 and wave 1, with the wave confirmed and no reward
        // received.
        confirmCurrentWave = true;
        fieldNum = 0;
        currentWave = 1;
        receiveReward = false;
        bossKillTime = 0;
    }
}


[System.Serializable]
public class Item
{
    public int itemDBNum;
    public int count;
    public uint itemID;
    public int upgrade;
    public int starGrade;
    public int starGradeExp;
    public int[] enchant = new int[5];

    public Item()
    {
        itemDBNum = -1;
        count = 0;
        upgrade = 0;
        starGrade = 1;
        starGradeExp = 0;
        itemID = 0;
        for (int i = 0; i < enchant.Length; i++)
        {
            enchant[i] = 0;
        }
    }
        
    /// <summary>
    /// The enchant array is copied into this object's own array, bounded by its length of 5, so
    /// item.enchant needs at least 5 entries.
    /// </summary>
    public void CopyValue(Item item)
    {
        itemDBNum = item.itemDBNum;
        count = item.count;
        upgrade = item.upgrade;
        starGrade = item.starGrade;
        starGradeExp = item.starGradeExp;
        itemID = item.itemID;
        for (int i = 0; i < enchant.Length; i++)
        {
            enchant[i] = item.enchant[i];
        }
    }
}

[System.Serializable]
public class StoneInfo
{
    public int stoneDBNum;
    public int count;
    public int currentCount;
    public long startTime;
    public long elapsedSecond;
    public int slotIndex;


    public StoneInfo()
    {
        // count and currentCount keep their default 0, while slotIndex and stoneDBNum start at -1.
        startTime = 0;
        elapsedSecond = 0;
        slotIndex = -1;
        stoneDBNum = -1;
    }
}

[System.Serializable]
public class ShopPurchaseInfo
{
    [SerializeField]
    int dbnum;
    [NonSerialized]
    public ObscuredInt dbnumValue;
    [SerializeField]
    int buyCount;
    [NonSerialized]
    public ObscuredInt buyCountValue;
    [SerializeField]
    long recentBuyTime;
    [NonSerialized]
    public ObscuredLong recentBuyTimeValue;
    [SerializeField]
    long checkTime;
    [NonSerialized]
    public ObscuredLong checkTimeValue;

    /// <summary>
    /// Only the plain fields are set; the Obscured copies stay 0 until Load or LoadTime runs.
    /// </summary>
    public ShopPurchaseInfo()
    {
        dbnum = 0;
        buyCount = 0;
        recentBuyTime = 0;
        checkTime = 0;
    }

    public void Load()
    {
        dbnumValue = dbnum;
        buyCountValue = buyCount;
        recentBuyTimeValue = recentBuyTime;
        checkTimeValue = checkTime;
    }

    public void PrepareSave()
    {
        dbnum = dbnumValue;
        buyCount = buyCountValue;
        recentBuyTime = recentBuyTimeValue;
        checkTime = checkTimeValue;
    }

    internal void LoadTime()
    {
        // Zero times stay 0. The Obscured time copies are then refreshed from the converted
        // values, so after LoadTime they hold converted times whatever Load put there; the dbnum
        // and buyCount copies are set only by Load.
        if (recentBuyTime != 0)
        {
            recentBuyTime = TimeSupport.ConvertJSTimeToUnity(recentBuyTime);
        }

        if (checkTime != 0)
        {
            checkTime = TimeSupport.ConvertJSTimeToUnity(checkTime);
        }

        recentBuyTimeValue = recentBuyTime;
        checkTimeValue = checkTime;
    }
}

[System.Serializable]
public class AutoRebirthInfo
{
    public bool enable;
    public int selectedIndex;
    public int rebirthStage;

    public AutoRebirthInfo()
    {
        enable = false;
        selectedIndex = 1;
        rebirthStage = 10;

    }
}

[System.Serializable]
public class RadarInfo
{
    public int radarLevel;
    public int radarExp;
    public long raidStartTime;
    public int raidCount;
    public int resetCount;
    public long raidCountResetTime;
    public int stoneInventoryCapacity;
    public List<StoneInfo> stoneInventory = new List<StoneInfo>();
    public int[] stoneSlotLevel = new int[6];
    public int accumulatedMagi;
    public int[] raidBoss = new int[5];
    public bool[] raidClear = new bool[5];


    public RadarInfo()
    {
       
        accumulatedMagi = 0;
        raidCount = 0;
        radarLevel = 1;
        radarExp = 0;
        raidStartTime = 0;
        raidCountResetTime = 0;
        resetCount = 0;
        for (int i = 0; i < raidBoss.Length; i++)
        {
            raidBoss[i] = -1;
        }

        for (int i = 0; i < raidClear.Length; i++)
        {
            raidClear[i] = false;
        }

        for (int i = 0; i < stoneSlotLevel.Length; i++)
        {
            stoneSlotLevel[i] = 0;
        }



        // Needs DataManager's script data to be loaded; the value is parsed as a float and
        // truncated, so "12.7" gives 12.
        stoneInventoryCapacity = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartStoneInventory"));
    }

    /// <summary>
    /// Converts the stored times on every call, so call it only once per load; a raid start and
    /// stone timers at 0 are skipped.
    /// </summary>
    public void LoadTime()
    {
        raidStartTime = raidStartTime > 0 ? TimeSupport.ConvertJSTimeToUnity(raidStartTime) : 0;
        raidCountResetTime = TimeSupport.ConvertJSTimeToUnity(raidCountResetTime);
        for (int i = 0; i < stoneInventory.Count; i++)
        {
            if (stoneInventory[i].startTime > 0)
            {
                stoneInventory[i].startTime = TimeSupport.ConvertJSTimeToUnity(stoneInventory[i].startTime);
            }
        }
    }
}

[System.Serializable]
public class BifInfo
{
    [SerializeField]
    long resetTime;
    [NonSerialized]
    public ObscuredLong resetTimeValue;
    public List<BifSlaveInfo> slaveFindList = new List<BifSlaveInfo>();

    public BifInfo()
    {
        resetTime = 0;
        slaveFindList = new List<BifSlaveInfo>();
    }

    /// <summary>
    /// Load and PrepareSave also run on every entry of slaveFindList, so a null entry throws.
    /// </summary>
    public void Load()
    {
        resetTimeValue = resetTime;
        for (int i = 0; i < slaveFindList.Count; i++)
        {
            slaveFindList[i].Load();
        }
        
    }

    public void PrepareSave()
    {
        resetTime = resetTimeValue;
        for (int i = 0; i < slaveFindList.Count; i++)
        {
            slaveFindList[i].PrepareSave();
        }
    }

    internal void LoadTime()
    {
        // A zero resetTime stays 0; resetTimeValue is refreshed afterward so it holds the
        // converted time.
        if (resetTime != 0)
        {
            resetTime = TimeSupport.ConvertJSTimeToUnity(resetTime);
        }
        resetTimeValue = resetTime;
    }
}
