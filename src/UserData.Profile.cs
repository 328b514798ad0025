/*
 * Holds one player's saved profile and keeps it in step with obscured in-memory copies. Code
 * outside reads and changes the non-serialized Obscured fields, while serialization writes the
 * plain fields. PrepareSave must run before serializing and Load after deserializing, each copying
 * in its direction and calling the same method on characters, relics, shop purchases, equipment,
 * bifInfo and forgottenDungeonInfo. Gold, magi and feather are saved as whole-number strings, and
 * LoadTime converts JS-format timestamps to Unity time through TimeSupport. The remaining methods
 * manage the inventory, characters, equipment and stage progress, handing out ids from counters
 * that step past ids already in use.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UserData 
{
    public long createdTime;
    public long playedTime;
    /// <summary>
    /// PrepareSave overwrites this with TimeManager's current time, and LoadTime converts it in
    /// place from JS time to Unity time.
    /// </summary>
    public long savedTime;
    public Setting setting;
    public string nickName;
    public int tutorialIndex;
    public bool enabled;

    /// <summary>
    /// A buff start time of 0 means unset, so LoadTime and Load convert it to Unity time only when
    /// it is non-zero, while the matching total is copied unchanged.
    /// </summary>
    [SerializeField]
    long autoBufStartTime;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong autoBufStartTimeValue;
    [SerializeField]
    long autoBuftotalTime;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong autoBuftotalTimeValue;
    [SerializeField]
    long goldBufStartTime;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong goldBufStartTimeValue;
    [SerializeField]
    long goldBufTotalTime;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong goldBufTotalTimeValue;

    /// <summary>
    /// Gold, magi and feather are saved only through their Str fields, which use the "0" format so
    /// no fraction survives: 1234.6 is saved as "1235". Load parses the strings back with
    /// double.Parse.
    /// </summary>
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble gold;
    public string goldStr;
    [SerializeField]
    int cash;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cashValue;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble magi;
    public string magiStr;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble feather;
    public string featherStr;
    public float sp;
    /// <summary>
    /// Must stay sorted with SortSuport.SortCharacterInfo because GetCharacterInfo uses a binary
    /// search; Load, AcquireCharacter and RemoveCharacter each re-sort it.
    /// </summary>
    public System.Collections.Generic.List<CharacterInfo> characterList = new System.Collections.Generic.List<CharacterInfo>();
    /// <summary>
    /// Twelve slots of character ids, with 0 marking an empty slot; squadAuto holds a flag for each
    /// of the same slots.
    /// </summary>
    public uint[] squad = new uint[12];
    public bool[] squadAuto = new bool[12];

    public int wingLevel;
    [SerializeField]
    int normalTicket;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt normalTicketValue;
    [SerializeField]
    int eliteTicket;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt eliteTicketValue;
    public List<string> usedCouponList = new List<string>();
    [SerializeField]
    int currentStage;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt currentStageValue;
    [SerializeField]
    int maxStage;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt maxStageValue;

    public int currentWave;
    /// <summary>
    /// Holds one entry per fieldNum, created on demand by SetStageInfo and GetStageInfo.
    /// </summary>
    public List<StageInfo> stageInfo = new List<StageInfo>();
    public RadarInfo radarInfo;

    public int gambleLevel;
    public double gambleExp;

    public long goldBoxTime;

    public long freeNormalTime;
    public long freeEliteTime;

    public int featherPassiveLevel;
    public double featherPassiveLevelExp;

    public int modeLevel;
    public int modeStage;
    public int modeIndex;

    public bool vip;

    // 누적 획득 소울(레벨상승에 영향을 미치진 않음)
    public double totalAcquireMagi;
    [SerializeField]
    double relicPoint;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble relicPointValue;
    [SerializeField]
    double relicPiece;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble relicPieceValue;

    //모든 다이아 획득
    [SerializeField]
    double totalAcquireFeather;
    [System.NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble totalAcquireFeatherValue;

    public BifInfo bifInfo;

    /// <summary>
    /// Starting point for the next item id; AcquireItem moves it past ids already in the inventory
    /// and steps over 0 when it wraps around.
    /// </summary>
    public uint itemIDCounter;
    /// <summary>
    /// Kept sorted with SortSuport.SortEquipmentInfo so GetEquipmentInfo can binary-search it by
    /// id.
    /// </summary>
    public List<EquipmentInfo> equipmentList = new List<EquipmentInfo>();
	public List<Item> inventory = new List<Item>();
	public int itemSlotCount;
    public uint characterIDCounter;
    public uint equipmentIDCounter;

	public List<ShopPurchaseInfo> shopPurchaseInfo = new List<ShopPurchaseInfo>();

    public EStageOption stageOption;
    public int heroPosition;
    public int currentSquad;

    public List<Relic> relicList = new List<Relic>();

    /// <summary>
    /// Five achievement levels; Initialize sets every entry to 1, and Load does the same when the
    /// loaded array is empty.
    /// </summary>
    public int[] achievementLevel = new int[5];

    public ForgottenDungeonInfo forgottenDungeonInfo;
    public AutoRebirthInfo autoRebirthInfo;

    /// <summary>
    /// The constructor fills in a complete starting profile that reads TimeManager and DataManager,
    /// so both must be available whenever a UserData is constructed.
    /// </summary>
    public UserData()
    {
        Initialize();
    }
    /// <summary>
    /// Without this call the serialized fields still hold the values from the last Load or
    /// PrepareSave, so changes made through the obscured fields would not be written.
    /// </summary>
    public void PrepareSave()
    {
        savedTime = TimeManager.Instance.GetTimeToLong();
        goldStr = gold.ToString("0");
        magiStr = magi.ToString("0");
        featherStr = feather.ToString("0");
        cash = cashValue;

        totalAcquireFeather = totalAcquireFeatherValue;
        normalTicket = normalTicketValue;
        eliteTicket = eliteTicketValue;
        currentStage = currentStageValue;
        maxStage = maxStageValue;

        autoBufStartTime = autoBufStartTimeValue;
        autoBuftotalTime = autoBuftotalTimeValue;
        goldBufStartTime = goldBufStartTimeValue;
        goldBufTotalTime = goldBufTotalTimeValue;

        relicPoint = relicPointValue;
        relicPiece = relicPieceValue;

        for (int i = 0; i < characterList.Count; i++)
        {
            characterList[i].PrepareSave();
        }

        for (int i = 0, iend = relicList.Count; i < iend; ++i)
            relicList[i].PrepareSave();

        for (int i = 0; i < shopPurchaseInfo.Count; i++)
        {
            shopPurchaseInfo[i].PrepareSave();
        }

        for (int i = 0; i < equipmentList.Count; i++)
        {
            equipmentList[i].PrepareSave();
        }

        bifInfo.PrepareSave();
        forgottenDungeonInfo.PrepareSave();
    }
    /// <summary>
    /// 서버 시간 기준에서 UnityTime으로 전환
    /// </summary>
    internal void LoadTime()
    {
        // Converts stored timestamps in place from JS time to Unity time; freeEliteTime,
        // freeNormalTime and savedTime are converted even when they are 0, unlike the buff start
        // times below.
        freeEliteTime = TimeSupport.ConvertJSTimeToUnity(freeEliteTime);
        Debug.Log(string.Format("freeEliteTime : {0}", freeEliteTime));

        freeNormalTime = TimeSupport.ConvertJSTimeToUnity(freeNormalTime);
        savedTime = TimeSupport.ConvertJSTimeToUnity(savedTime);

        // A zero buff start time stays zero instead of being converted, so an unused buff stays
        // marked as unset; both branches copy the total time unchanged.
        if (autoBufStartTime != 0)
        {
            autoBufStartTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)TimeSupport.ConvertJSTimeToUnity(autoBufStartTime);
            autoBuftotalTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)autoBuftotalTime;
        }
        else
        {
            autoBufStartTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)0;
            autoBuftotalTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)autoBuftotalTime;
        }
        if (goldBufStartTime != 0)
        {
            goldBufStartTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)TimeSupport.ConvertJSTimeToUnity(goldBufStartTime);
            goldBufTotalTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)goldBufTotalTime;
        }
        else
        {
            goldBufStartTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)0;
            goldBufTotalTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)goldBufTotalTime;
        }

        // Child objects convert their own timestamps, so radarInfo, forgottenDungeonInfo and
        // bifInfo must be non-null here.
        radarInfo.LoadTime();
        forgottenDungeonInfo.LoadTime();
        bifInfo.LoadTime();
    }

    internal void LoadShopPurchaseTime()
    {
        // For each purchase record, Load fills its runtime values before LoadTime converts its
        // times.
        for (int i = 0; i < shopPurchaseInfo.Count; i++)
        {
            shopPurchaseInfo[i].Load();
            shopPurchaseInfo[i].LoadTime();
        }
    }

    /// <summary>
    /// Call after deserializing: it parses the currency strings, copies serialized fields into
    /// obscured ones, re-sorts both lists for binary search, fills in missing defaults and runs
    /// Load on each child object. A null or non-numeric currency string makes double.Parse throw.
    /// </summary>
    public void Load()
    {
		Debug.Log("Userdata Load");
        gold = double.Parse(goldStr);
        magi = double.Parse(magiStr);
        feather = double.Parse(featherStr);

        // goldBoxTime is not taken from the save; each Load restarts it at the current time.
        goldBoxTime = TimeManager.Instance.GetTimeToLong();
        characterList.Sort(SortSuport.SortCharacterInfo);
        equipmentList.Sort(SortSuport.SortEquipmentInfo);

        cashValue = cash;

        totalAcquireFeatherValue = totalAcquireFeather;
        normalTicketValue = normalTicket;
        eliteTicketValue = eliteTicket;
        currentStageValue = currentStage;
        maxStageValue = maxStage;

        relicPointValue = relicPoint;
        relicPieceValue = relicPiece;
        // The start time is converted only when it is set, as for the gold buff.
        if (autoBufStartTime != 0)
        {
            autoBufStartTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)TimeSupport.ConvertJSTimeToUnity(autoBufStartTime);
        }
        autoBuftotalTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)autoBuftotalTime;

        if (goldBufStartTime != 0)
        {
            goldBufStartTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)TimeSupport.ConvertJSTimeToUnity(goldBufStartTime);
           
        }
        goldBufTotalTimeValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong)goldBufTotalTime;

        //2017-08-08 modeindex 생겨서 이로 인한 유저 데이터 강제 셋팅
        if (modeIndex <= 0)
            modeIndex = 1;

        // Each character's activeSkillTime is cleared before its own Load, so no running skill
        // timer carries over from the save.
        for (int i = 0; i < characterList.Count; i++)
        {
            characterList[i].activeSkillTime = 0;
            characterList[i].Load();
        }
        // An empty array is replaced with five levels of 1, the same starting state Initialize
        // builds.
        if(achievementLevel.Length == 0)
        {
            achievementLevel = new int[5];
            for (int i = 0; i < achievementLevel.Length; i++)
            {
                achievementLevel[i] = 1;
            }
        }
        // When achievementLevel[3] is not 1 and no feather total is recorded, the total is rebuilt
        // from the feather passive: the GodWingPSkill exp of levels 1 to featherPassiveLevel - 1
        // plus featherPassiveLevelExp. For example, level 3 with exp 100 and 200 for levels 1 and
        // 2 and 50 current exp gives 350, while level 0 or 1 gives just the current exp.
        if (achievementLevel[3] != 1 && totalAcquireFeatherValue == 0d)
        {
            double rankUpFeatherValue = 0d;
            // 엔딩에서 등급 6을 받고 시작한 유저로서 다이아 수집 액수가 없는 사람중 4 업적이 완료 되지 않은 자
            for (int i = 1; i < featherPassiveLevel; i++)
            {
                rankUpFeatherValue += MonoSingleton<DataManager>.Instance.GetGodWingPSkillData(i).exp;
            }
            rankUpFeatherValue += featherPassiveLevelExp;
            totalAcquireFeatherValue = rankUpFeatherValue;
        }
        for (int i = 0, iend = relicList.Count; i < iend; ++i)
            relicList[i].Load();

        for (int i = 0; i < shopPurchaseInfo.Count; i++)
        {
            shopPurchaseInfo[i].Load();
        }

        for (int i = 0; i < equipmentList.Count; i++)
        {
            equipmentList[i].Load();
        }

        forgottenDungeonInfo.Load();
        bifInfo.Load();
    }

    /// <summary>
    /// Builds a fresh profile; starting gold, soul, ruby, sp and the three characters with their
    /// skills come from DataManager's game script strings, parsed here.
    /// </summary>
    public void Initialize()
    {
        createdTime = 0;
        playedTime = 0;
        savedTime = 0;

        autoBufStartTime = 0;
        autoBuftotalTime = 0;
        goldBufStartTime = 0;
        goldBufTotalTime = 0;
        totalAcquireMagi = 0;

        nickName = string.Empty;
        goldBoxTime = TimeManager.Instance.GetTimeToLong();

        tutorialIndex = 0;

        gambleLevel = 1;
        wingLevel = 1;
        freeNormalTime = 0;
        freeEliteTime = 0;
        normalTicket = 0;
        eliteTicket = 0;
        heroPosition = 1;
        currentSquad = 0;
        relicPoint = 0; relicPiece = 0;
        enabled = true;

        totalAcquireFeather = 0;
        totalAcquireFeatherValue = 0;

        // Gold is parsed and reformatted with "0", so a fractional start value is rounded; the
        // soul string is stored as read and parsed into magi below.
        goldStr = double.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartGold")).ToString("0");
        magiStr = MonoSingleton<DataManager>.Instance.GetGameScriptData("StartSoul");
        featherStr = "0";
        // Ruby is parsed as a float and cast to int, which drops the fraction: "10.9" gives 10.
        cash = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartRuby"));
        magi = double.Parse(magiStr);

		gold = double.Parse(goldStr);
		feather = 0;
        currentStage = 1;
        maxStage = 0;
        currentWave = 1;
        itemSlotCount = 30;
        itemIDCounter = 1;
        stageOption = EStageOption.LoopNextField;
        characterIDCounter = 1;
        equipmentIDCounter = 1;
        featherPassiveLevel = 0;
        featherPassiveLevelExp = 0;

        modeLevel = 1;
        modeStage = 1;
        modeIndex = 1;

        vip = false;

        //Aspect 기사들 얻기
        sp = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartSp"));
        // AcquireCharacter picks a random active skill from the character data, and each starting
        // character's skill is then replaced with the one given in script data.
        var _info = AcquireCharacter((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartCharacter1")));
        _info.activeSkill = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartCharacter1Skill"));
        _info = AcquireCharacter((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartCharacter2")));
        _info.activeSkill = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartCharacter2Skill"));
        _info = AcquireCharacter((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartCharacter3")));
        _info.activeSkill = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartCharacter3Skill"));
        achievementLevel = new int[5];
        for (int i = 0; i < achievementLevel.Length; i++)
        {
            achievementLevel[i] = 1;
        }

        for (int i = 0; i < squad.Length; i++)
        {
            squad[i] = 0;
            squadAuto[i] = false;
        }

        // On a fresh profile the three starting characters get ids 1, 2 and 3 because
        // characterIDCounter was just set to 1, so these slots field them.
        squad[0] = 1;
        squad[1] = 2;
        squad[2] = 3;

        // PrepareSave, LoadTime and Load all call into these objects, so they are created here to
        // be non-null.
        radarInfo = new RadarInfo();
        forgottenDungeonInfo = new ForgottenDungeonInfo();
        autoRebirthInfo = new AutoRebirthInfo();
        
        bifInfo = new BifInfo();
    }

    /// <summary>
    /// Each entry whose fieldNum matches keeps the higher of its stored wave and the new one and
    /// has confirmCurrentWave cleared; for example, stored 5 with new 3 stays 5. A field with no
    /// entry gets a new one. The parameter currentWave hides the field of the same name, which this
    /// method leaves unchanged.
    /// </summary>
    public void SetStageInfo(int fieldNum, int currentWave)
    {
        bool _isSame = false;
        for (int i = 0; i < stageInfo.Count; i++)
        {
            if (stageInfo[i].fieldNum == fieldNum)
            {
                _isSame = true;
                stageInfo[i].currentWave = Mathf.Max(currentWave, stageInfo[i].currentWave);
				stageInfo[i].confirmCurrentWave = false;
            }
        }

        if (!_isSame)
        {
            StageInfo _info = new StageInfo();
            _info.fieldNum = fieldNum;
            _info.currentWave = currentWave;

            stageInfo.Add(_info);
        }
    }

    /// <summary>
    /// Never returns null: an unknown fieldNum gets a new entry with default values, which is added
    /// to stageInfo before it is returned.
    /// </summary>
    public StageInfo GetStageInfo(int fieldNum)
    {
        for (int i = 0; i < stageInfo.Count; i++)
        {
            if (stageInfo[i].fieldNum == fieldNum)
            {
                return stageInfo[i];
            }
        }

        StageInfo _info = new StageInfo();
        _info.fieldNum = fieldNum;
        stageInfo.Add(_info);
        return _info;
    }

    /// <summary>
    /// Gold and magi drop the fraction before adding, so 2.9 adds 2. Cash goes through int.Parse of
    /// the value's string, so a value with a fraction such as 2.5 throws FormatException. Cash and
    /// magi rewards send a PlayfabManager event with the type, the amount and the new balance; gold
    /// sends none.
    /// </summary>
    public void ReceiveReward(ERewardType rewardType, double rewardValue)
    {
        switch (rewardType)
        {
            case ERewardType.Gold:
                gold += System.Math.Truncate(rewardValue);
                break;
            case ERewardType.Cash:
                cashValue += int.Parse(rewardValue.ToString());
                MonoSingleton<PlayfabManager>.Instance.SendEvent("ReceiveReward", string.Format("{0}:{1}:{2}", rewardType, rewardValue, cashValue.ToString()));
                break;
            case ERewardType.Magi:
                magi += System.Math.Truncate(rewardValue);
                MonoSingleton<PlayfabManager>.Instance.SendEvent("ReceiveReward", string.Format("{0}:{1}:{2}", rewardType, rewardValue, magi.ToString()));
                break;
            case ERewardType.None:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the first stack with that itemDBNum, or null; AcquireItem keeps at most one stack
    /// per dbNum, so this finds the stack to merge into.
    /// </summary>
    public Item GetItem(int dbNum)
    {
        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].itemDBNum == dbNum)
            {
                return inventory[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search by id that returns null when no item has it.
    /// </summary>
    public Item GetItemByID(uint id)
    {
        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].itemID == id)
            {
                return inventory[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The id is stamped before the item's outcome is known, and the counter is not advanced. When
    /// the item becomes gold or merges into an existing stack, the same id is offered again next
    /// time; only an added stack makes the next call step past it.
    /// </summary>
    public void AcquireItem(Item item)
    {
        while (GetItemByID(itemIDCounter) != null)
        {
            itemIDCounter++;
            // When the counter wraps around, it steps over 0.
            if (itemIDCounter == 0)
            {
                itemIDCounter++;
            }
        }

        item.itemID = itemIDCounter;
        //gold..
        if (item.itemDBNum == 0)
        {
            // A dbNum of 0 is turned into gold through ReceiveReward, and the item is not stored.
            ReceiveReward(ERewardType.Gold, item.count);
            return;
        }

        Item _alreadyItem = GetItem(item.itemDBNum);

        if (_alreadyItem != null)
        {
            // The incoming item object is dropped and only its count is kept.
            _alreadyItem.count += item.count;
        }
        else
        {
            inventory.Add(item);
        }
    }

    public bool ExpandItemSlot()
    {
        return true;
    }

    /// <summary>
    /// Subtracts count from the stack and removes the stack once it reaches zero or below; for
    /// example, 3 minus 5 removes it.
    /// </summary>
    public void UseItem(uint id, int count)
    {
        Item item = GetItemByID(id);

        item.count -= count;
        if (item.count <= 0)
        {
            inventory.Remove(item);
        }
    }

    /// <summary>
    /// Only Ruby, Magi, NormalTicket and EliteTicket change a balance here; Money, Gold and None do
    /// nothing. Amounts are subtracted as given, with no lower bound applied.
    /// </summary>
    public void UseShopCost(ShopCostType costType, int value)
    {
        switch (costType)
        {
            case ShopCostType.Money:
                break;
            case ShopCostType.Ruby:
                cashValue -= value;
                break;
            case ShopCostType.Magi:
                magi -= value;
                break;
			case ShopCostType.NormalTicket:
				normalTicketValue -= value;
				break;
			case ShopCostType.EliteTicket:
				eliteTicketValue -= value;
				break;
            case ShopCostType.Gold:
                break;
            case ShopCostType.None:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Takes one unit off the item's stack through UseItem, which removes the stack when it reaches
    /// zero.
    /// </summary>
    public void SellItem(Item item)
    {
        var _data = MonoSingleton<DataManager>.Instance.GetItemData(item.itemDBNum);

        UseItem(item.itemID, 1);
    }

    /// <summary>
    /// Stores the position, then has GameConfigManager save the character slots.
    /// </summary>
    public void SetHeroPosition(int position)
    {
        heroPosition = position;

        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);        
    }

    public bool ExpandGuardianSlot()
    {
        return true;
    }

    /// <summary>
    /// Binary search by id over characterList, which relies on the list staying sorted; a negative
    /// index means not found and gives null.
    /// </summary>
    public CharacterInfo GetCharacterInfo(uint id)
    {
        int index = SearchUtil.BinarySearchCharacterInfo(characterList, id);
        if (index >= 0)
        {
            return characterList[index];
        }
        return null;
    }

    /// <summary>
    /// Checks all twelve squad slots; because empty slots hold 0, asking for id 0 returns true
    /// whenever any slot is empty.
    /// </summary>
    public bool IsCharacterEnter(uint characterID)
    {
        for (int i = 0; i < squad.Length; i++)
        {
            if (squad[i] == characterID) return true;             
        }
        return false;
    }

    /// <summary>
    /// Steps characterIDCounter up until GetCharacterInfo finds no character with that id, skipping
    /// 0 on wrap. It then builds a level-1 entry with the data's grade and a random active skill
    /// and leaves the counter one past the new id. Example: counter 4 with ids 4 and 5 taken gives
    /// id 6 and counter 7.
    /// </summary>
    public CharacterInfo AcquireCharacter(int dbnum)
    {
        while (GetCharacterInfo(characterIDCounter) != null)
        {
            characterIDCounter++;
            if (characterIDCounter == 0)
            {
                characterIDCounter++;
            }
        }

        CharacterInfo _info = new CharacterInfo();
        CHARACTER_DATA _data = MonoSingleton<DataManager>.Instance.GetCharacterData(dbnum);
        _info.dbNum = dbnum;
        _info.id = characterIDCounter;
        _info.levelValue = 1;
        _info.grade = (int)_data.grade;
        // Random.Range with int bounds excludes the upper bound, so any index of activeSkill can
        // be picked; an empty array makes this throw.
        _info.activeSkill = _data.activeSkill[Random.Range(0, _data.activeSkill.Length)];
        characterList.Add(_info);
		characterIDCounter++;

        // Re-sorted because the new entry was appended at the end and GetCharacterInfo needs
        // sorted order.
        characterList.Sort(SortSuport.SortCharacterInfo);

        return _info;
    }

    public void RemoveCharacter(CharacterInfo info)
    {
        characterList.Remove(info);
        characterList.Sort(SortSuport.SortCharacterInfo);
    }

    /// <summary>
    /// Finds the first free id at or above equipmentIDCounter, rescanning the whole list after each
    /// bump, and uses it unless id_ is non-zero, in which case id_ is used as given. Either way the
    /// counter ends one past the scanned value, skipping 0 on wrap. Example: ids 1, 2, 5 and
    /// counter 1 give id 3 and counter 4; with id_ 9 the item gets 9 and the counter is still 4.
    /// </summary>
    public void AcquireEquipment(int dbnum, uint id_)
    {
        uint _newId = equipmentIDCounter;
        equipmentList.Sort(SortSuport.SortEquipmentInfo);

        bool _isValidID = false;
        while (!_isValidID)
        {
            _isValidID = true;
            for (int i = 0; i < equipmentList.Count; i++)
            {
                if (equipmentIDCounter == equipmentList[i].id)
                {
                    _isValidID = false;
                    equipmentIDCounter++;
                    break;
                }
            }
        }
        _newId = equipmentIDCounter;

        if (id_ != 0)
        {
            _newId = id_;
        }

        equipmentIDCounter++;
        if (equipmentIDCounter == 0)
        {
            equipmentIDCounter++;
        }

        EquipmentInfo _equipmentInfo = new EquipmentInfo();
        _equipmentInfo.dbnumValue = dbnum;
        _equipmentInfo.id = _newId;
        _equipmentInfo.upgradeValue = 0;
        _equipmentInfo.PrepareSave();
        equipmentList.Add(_equipmentInfo);
        // Re-sorted so GetEquipmentInfo's binary search finds the new entry in place.
        equipmentList.Sort(SortSuport.SortEquipmentInfo);
    }

    /// <summary>
    /// Binary search by id; the index is also checked against the list size, and anything outside
    /// it gives null.
    /// </summary>
    public EquipmentInfo GetEquipmentInfo(uint id)
    {
        int index = SearchUtil.BinarySearchEquipmentInfo(equipmentList, id);
        if (index >= 0 && index < equipmentList.Count)
        {
            return equipmentList[index];
        }
        return null;
    }
}

public static class UserDataAccessor
{
    /// <summary>
    /// Shared reference to the active profile, null until something assigns it.
    /// </summary>
    public static UserData currentUser = null;
}
