/*
 * Loads every static game table from encrypted JSON assets under Resources/Data and answers
 * lookups on them from a persistent singleton. Each asset is Base64 text that Decrypt turns back
 * into a JSON array, which GetKeyValueSet parses into one dictionary per row and hands to the
 * matching table object's InitData. Initialize fills all tables except tips and must finish before
 * any getter runs; PreLoading fills only the tip table, so tips can be shown earlier. Most getters
 * either index a table's container with a 1-based number, scan it for the first row matching a
 * field, or pass the call to the table object.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
public class DataManager : MonoSingleton<DataManager> {
    /// <summary>
    /// Its UTF-8 bytes are the AES key for every table asset, so the byte length must be a valid
    /// key size (16, 24 or 32), and any change means re-encrypting all assets under Data.
    /// </summary>
    public static string key = "12345678901234567890123456789012";
    private CharacterData _characterData;
    private FieldData _fieldData;
    private LevelData _levelData;
    private MonsterData _monsterData;
    private SKillData _skillData;
    private GameScriptData _gameScriptData;
    private ItemData _itemData;
    private ItemOptionData _itemOptionData;
    private ItemUpgradeData _itemUpgradeData;
    private StarGradeData _starGradeData;
    private ShopData _shopData;
    private GradeUpData _gradeUpData;
    private JobSkillData _jobSkillData;
    private CCData _ccData;
    private SoulLevelData _soulLevelData;
    private PassiveData _passiveData;
    private RadarData _radarData;
    private RaidBossData _raidBossData;
    private StoneData _stoneData;
    private GambleLevelData _gambleLevelData;
    private GodWindPSkillData _godWingPSkillData;
    private PlayModeData _playModeData;
    private PlayModeSkillData _playModeSkillData;
    private TipData _tipData;
    private StoryData _storyData;
    private CouponData _couponData;
    private TutorialData _tutorialData;
    private AchievementData _achievementData;
    private RelicData _relicData;
    private RelicGambleData _relicGambleData;
    private ForgottenDungeonData _forgottenDungeonData;
    private ForgottenDungeonBossData _forgottenDungeonBossData;
    private BifBossData _bifBossData;
    private EquipmentData _equipmentData;
    /// <summary>
    /// Set only on the last line of Initialize, so if any table fails to load and throws,
    /// Initialized stays false.
    /// </summary>
    private bool _initialize;

    public bool Initialized {
        get { return _initialize; }
    }

    /// <summary>
    /// Tables load one after another with no error handling; the strings are asset names, not field
    /// names (for example _passiveData reads P_Skill and _forgottenDungeonData reads Lost), so
    /// renaming an asset means changing the string here.
    /// </summary>
    public void Initialize() {
        DontDestroyOnLoad(gameObject);

        _characterData = new CharacterData();
        _characterData.InitData(GetKeyValueSet("Character"));

        _fieldData = new FieldData();
        _fieldData.InitData(GetKeyValueSet("Feild"));

        _levelData = new LevelData();
        _levelData.InitData(GetKeyValueSet("Level"));

        _monsterData = new MonsterData();
        _monsterData.InitData(GetKeyValueSet("Monster"));

        _skillData = new SKillData();
        _skillData.InitData(GetKeyValueSet("Skill"));

        _gameScriptData = new GameScriptData();
        _gameScriptData.InitData(GetKeyValueSet("GameScript"));

        _itemData = new ItemData();
        _itemData.InitData(GetKeyValueSet("Item"));

        _itemOptionData = new ItemOptionData();
        _itemOptionData.InitData(GetKeyValueSet("Item_Option"));

        _itemUpgradeData = new ItemUpgradeData();
        _itemUpgradeData.InitData(GetKeyValueSet("ItemUpgrade"));

        _starGradeData = new StarGradeData();
        _starGradeData.InitData(GetKeyValueSet("StarGrade"));

        _shopData = new ShopData();
        _shopData.InitData(GetKeyValueSet("Shop"));

        _gradeUpData = new GradeUpData();
        _gradeUpData.InitData(GetKeyValueSet("GradeUp"));

        _jobSkillData = new JobSkillData();
        _jobSkillData.InitData(GetKeyValueSet("Job_Skill"));

        _ccData = new CCData();
        _ccData.InitData(GetKeyValueSet("Cc"));

        _soulLevelData = new SoulLevelData();
        _soulLevelData.InitData(GetKeyValueSet("SoulLevel"));

        _passiveData = new PassiveData();
        _passiveData.InitData(GetKeyValueSet("P_Skill"));

        _radarData = new RadarData();
        _radarData.InitData(GetKeyValueSet("Radar"));

        _raidBossData = new RaidBossData();
        _raidBossData.InitData(GetKeyValueSet("Raid_Boss"));

        _stoneData = new StoneData();
        _stoneData.InitData(GetKeyValueSet("Stone"));

        _gambleLevelData = new GambleLevelData();
        _gambleLevelData.InitData(GetKeyValueSet("GambleLevel"));

        _godWingPSkillData = new GodWindPSkillData();
        _godWingPSkillData.InitData(GetKeyValueSet("GodWingP.Skill"));

        _playModeData = new PlayModeData();
        _playModeData.InitData(GetKeyValueSet("Mod_Level"));

        _playModeSkillData = new PlayModeSkillData();
        _playModeSkillData.InitData(GetKeyValueSet("Mod_Skill"));

        _storyData = new StoryData();
        _storyData.InitData(GetKeyValueSet("Story"));

        _couponData = new CouponData();
        _couponData.InitData(GetKeyValueSet("Coupon"));

        _tutorialData = new TutorialData();
        _tutorialData.InitData(GetKeyValueSet("Tutorial"));

        _achievementData = new AchievementData();
        _achievementData.InitData(GetKeyValueSet("Achievement"));

        _relicData = new RelicData();
        _relicData.InitData(GetKeyValueSet("Relic"));

        _relicGambleData = new RelicGambleData();
        _relicGambleData.InitData(GetKeyValueSet("RelicGamble"));

        _forgottenDungeonData = new ForgottenDungeonData();
        _forgottenDungeonData.InitData(GetKeyValueSet("Lost"));

        _forgottenDungeonBossData = new ForgottenDungeonBossData();
        _forgottenDungeonBossData.InitData(GetKeyValueSet("Lost_Boss"));

        _bifBossData = new BifBossData();
        _bifBossData.InitData(GetKeyValueSet("Bif_Boss"));

        _equipmentData = new EquipmentData();
        _equipmentData.InitData(GetKeyValueSet("Equipment"));

        Debug.Log("LoadSuccess + ");
        _initialize = true;
    }

    /// <summary>
    /// Loads only the Tip table, which Initialize skips; GetTipData dereferences _tipData, so it
    /// needs this call first whether or not Initialize has run.
    /// </summary>
    public void PreLoading() {
        _tipData = new TipData();
        _tipData.InitData(GetKeyValueSet("Tip"));
    }

    /// <summary>
    /// Reads Resources/Data/&lt;name&gt; as text, decrypts it with the shared key and parses the
    /// JSON array, one dictionary per row. A missing asset makes the as-cast yield null, and the
    /// next line then throws a NullReferenceException.
    /// </summary>
    Dictionary<string, object>[] GetKeyValueSet(string dataFileName) {
        TextAsset text = Resources.Load("Data/" + dataFileName) as TextAsset;
        return JsonReader.Deserialize<Dictionary<string, object>[]>(Decrypt(text.text, key));
    }

    #region CharacterData

    /// <summary>
    /// num is 1-based and maps straight to list position, so rows must be stored in number order:
    /// num 1 gives element 0, and 0 or anything above Count throws ArgumentOutOfRangeException.
    /// </summary>
    public CHARACTER_DATA GetCharacterData(int num) {
        return _characterData.GetContainer()[num - 1];
    }

    /// <summary>
    /// Linear scan returning the first row whose name and grade (cast to int) both match, or null
    /// when none does.
    /// </summary>
    public CHARACTER_DATA GetCharacterData(string name, int grade) {
        for (int i = 0; i < _characterData.GetContainer().Count; i++)
        {
            if (_characterData.GetContainer()[i].name == name
                && (int) _characterData.GetContainer()[i].grade == grade)
            {
                return _characterData.GetContainer()[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a new list on every call, in table order, empty when no row has that grade.
    /// </summary>
    public List<CHARACTER_DATA> GetCharacterList(int grade)
    {
        List<CHARACTER_DATA> list = new List<CHARACTER_DATA>();
        for (int i = 0; i < _characterData.GetContainer().Count; i++) {
            if ((int) _characterData.GetContainer()[i].grade == grade)
                list.Add(_characterData.GetContainer()[i]);
        }

        return list;
    }

    #endregion

    #region MonsterData

    /// <summary>
    /// Unlike GetCharacterData(int), this matches the num field rather than list position, so row
    /// order does not matter; null if nothing matches.
    /// </summary>
    public MONSTER_DATA GetMonsterData(int num) {
        for (int i = 0; i < _monsterData.GetContainer().Count; i++) {
            if (_monsterData.GetContainer()[i].num == num) {
                return _monsterData.GetContainer()[i];
            }
        }
        return null;
    }

    /// <summary>
    /// String == is ordinal and case-sensitive, so the index must match exactly.
    /// </summary>
    public MONSTER_DATA GetMonsterDataByIndex(string index) {
        for (int i = 0; i < _monsterData.GetContainer().Count; i++) {
            if (_monsterData.GetContainer()[i].index == index) {
                return _monsterData.GetContainer()[i];
            }
        }
        return null;
    }

    #endregion

    #region FieldData

    public FIELD_DATA GetFieldData(int num) {
        return _fieldData.GetFieldData(num);
    }

    public int GetMaxFieldNum() {
        return _fieldData.GetMaxFieldNum();
    }

    #endregion

    #region SkillData

    public SKILL_DATA GetSkillData(int num) {
        return _skillData.GetContainer()[num - 1];
    }

    /// <summary>
    /// Returns the first row with both the given skillID and skillLevel; null if absent, so callers
    /// must check.
    /// </summary>
    public SKILL_DATA GetSkillData(int skillID, int skillLevel) {
        for (int i = 0; i < _skillData.GetContainer().Count; i++) {
            SKILL_DATA data = _skillData.GetContainer()[i];
            if (data.skillID == skillID && data.skillLevel == skillLevel) {
                return data;
            }
        }
        return null;
    }

    public SKILL_DATA GetSkillDataByIndex(string index)
    {
        return null;
    }

    #endregion

    #region LevelData

    /// <summary>
    /// Level 1 maps to element 0; valid levels run from 1 to the row count.
    /// </summary>
    public LEVEL_DATA GetLevelData(int level) {
        return _levelData.GetContainer()[level - 1];
    }

    public int GetLevelByTotalExp(double exp) {
        return 1;
    }
    #endregion

    #region GameScriptData

    /// <summary>
    /// The parameter key hides the static key field inside this method, so the lookup uses the
    /// caller's string, not the decryption key.
    /// </summary>
    public string GetGameScriptData(string key) {
        return _gameScriptData.GetData(key);
    }

    #endregion

    #region ItemData

    public ITEM_DATA GetItemData(int num) {
        return _itemData.GetItemData(num);
    }

    public ITEM_DATA GetItemData(string index) {
        return _itemData.GetItemData(index);
    }

    #endregion

    #region ItemOptionData

    public ITEM_OPTION_DATA GetItemOptionData(int num) {
        return _itemOptionData.GetItemOptionData(num);
    }

    /// <summary>
    /// The random pick happens in the table object; this only forwards the item and grade.
    /// </summary>
    public ITEM_OPTION_DATA GetRandomItemOption(Item item, EOptionGrade optionGrade) {
        return _itemOptionData.GetRandomItemOption(item, optionGrade);
    }

    #endregion

    #region ItemUpgradeData

    public ITEM_UPGRADE_DATA GetItemUpgradeData(string num) {
        return _itemUpgradeData.GetItemUpgradeData(num);
    }

    public int GetItemUpgradeValue(Item item, int upgrade) {
        return _itemUpgradeData.GetItemUpgradeValue(item, upgrade);
    }

    public ITEM_UPGRADE_DATA GetItemUpgradeData(Item item, int upgrade) {
        return _itemUpgradeData.GetItemUpgradeData(item, upgrade);
    }

    #endregion

    #region StarGradeData

    public STAR_GRADE_DATA GetStarGradeData(int grade) {
        return _starGradeData.GetStarGradeData(grade);
    }

    #endregion

    #region ShopData
    public List<SHOP_DATA> GetShopData() {
        return _shopData.GetContainer();
    }

    public SHOP_DATA GetShopData(int shopIndex) {
        return _shopData.GetData(shopIndex);
    }

    /// <summary>
    /// Scans for the first shop row whose index string matches, null when none does; the int
    /// overload goes through the table object instead.
    /// </summary>
    public SHOP_DATA GetShopData(string index) {
        for (int i = 0; i < _shopData.GetContainer().Count; i++) {
            if (_shopData.GetContainer()[i].index == index) {
                return _shopData.GetContainer()[i];
            }
        }
        return null;
    }

    #endregion

    #region GradeUpData

    public GRADE_UP_DATA GetGradeUpData(int grade) {
        return _gradeUpData.GetData(grade);
    }

    #endregion

    #region JobSkillData

    public JOB_SKILL_DATA GetJobSkillData(EJob job, int level) {
        return _jobSkillData.GetJobSkillData(job, level);
    }

    #endregion

    #region CCData

    public CC_DATA GetCCData(int dbnum) {
        // dbnum is 1-based; the same num - 1 rule applies to the soul level, passive, radar, stone
        // and gamble level lookups below.
        return _ccData.GetContainer()[dbnum - 1];
    }

    #endregion

    #region SoulLevelData

    public SOUL_LEVEL_DATA GetSoulLevelData(int level) {
        return _soulLevelData.GetContainer()[level - 1];
    }

    #endregion

    #region PassiveData

    public PASSIVE_DATA GetPassiveData(int dbnum) {
        return _passiveData.GetContainer()[dbnum - 1];
    }

    #endregion

    #region RadarData

    public RADAR_DATA GetRadarData(int level)
    {
        return _radarData.GetContainer()[level - 1];
    }

    #endregion

    #region RaidBossData

    public RAID_BOSS_DATA GetRaidBossData(int num) {
        return _raidBossData.GetContainer()[num - 1];
    }
    /// <summary>
    /// grade is compared directly here, where the character and relic filters cast to int; the
    /// result is a fresh list in table order.
    /// </summary>
    public List<RAID_BOSS_DATA> GetRaidBossDataByGrade(int grade) {
        List<RAID_BOSS_DATA> list = new List<RAID_BOSS_DATA>();
        for (int i = 0; i < _raidBossData.GetContainer().Count; i++)
        {
            if (_raidBossData.GetContainer()[i].grade == grade) {
                list.Add(_raidBossData.GetContainer()[i]);
            }
        }
        return list;
    }

    #endregion

    #region StoneData

    public STONE_DATA GetStoneData(int stone) {
        return _stoneData.GetContainer()[stone-1];
    }

    #endregion

    #region GambleLevelData

    public GAMBLE_LEVEL_DATA GetGambleLevelData(int level) {
        return _gambleLevelData.GetContainer()[level - 1];
    }

    #endregion

    #region GodWingPSkillData

    public GOD_WING_PSKILL_DATA GetGodWingPSkillData(int level) {
        return _godWingPSkillData.GetContainer()[level - 1];
    }

    /// <summary>
    /// Equals the row count, so this value is the highest valid argument to GetGodWingPSkillData.
    /// </summary>
    public int GetGodWingMaxLevel() {
        return _godWingPSkillData.GetContainer().Count;
    }

    #endregion

    #region PlayModeData

    public PLAY_MODE_DATA GetPlayModeData(int level) {
        return _playModeData.GetContainer()[level - 1];
    }

    #endregion

    #region PlayModeSkillData
    /// <summary>
    /// Out-of-range numbers fall back to row 1 instead of throwing: with 10 rows, num 11 gives 10
    /// &gt;= 10 and becomes 1, num 0 also becomes 1, and num 10 reads element 9. An empty table
    /// still throws, since index 0 does not exist.
    /// </summary>
    public PLAY_MODE_SKILL_DATA GetPlayModeSkillData(int num) {
        if (num - 1 >= _playModeSkillData.GetContainer().Count) {
            num = 1;
        }

        if (num < 1) {
            num = 1;
        }

        return _playModeSkillData.GetContainer()[num - 1];
    }

    public int GetPlayModeSkillCount() {
        return _playModeSkillData.GetContainer().Count;
    }
    #endregion

    #region Tip
    /// <summary>
    /// Unity's integer Random.Range excludes the maximum, so the index runs from 0 to Count - 1;
    /// with no tips Range(0, 0) returns 0 and the index throws.
    /// </summary>
    public string GetTipData() {
        return _tipData.GetContainer()[UnityEngine.Random.Range(0, _tipData.GetContainer().Count)].description;
    }

    #endregion

    #region CouponData

    public COUPON_DATA GetCouponData(int num) {
        return _couponData.GetContainer()[num - 1];
    }

    #endregion

    #region CouponData

    public List<COUPON_DATA> GetCouponData() {
        return _couponData.GetContainer();
    }

    #endregion

    #region StoryData

    /// <summary>
    /// Collects every story row for the given stage in table order; the list is empty when the
    /// stage has none.
    /// </summary>
    public List<STORY_DATA> GetStoryData(int stage) {
        List<STORY_DATA> list = new List<STORY_DATA>();

        for (int i = 0; i < _storyData.GetContainer().Count; i++) {
            if (_storyData.GetContainer()[i].stage == stage) {
                list.Add(_storyData.GetContainer()[i]);
            }
        }

        return list;
    }

    #endregion

    #region TutorialData

    public TUTORIAL_DATA GetTutorialData(int num) {
        return _tutorialData.GetContainer()[num - 1];
    }

    #endregion

    #region AchievementData

    /// <summary>
    /// Unlike most getters here, index is used as-is, so it is 0-based: index 0 is the first
    /// achievement.
    /// </summary>
    public ACHIEVEMENT_DATA GetAchievementData(int index) {
        return _achievementData.GetContainer()[index];
    }

    #endregion

    #region RelicData

    public RELIC_DATA GetRelicData(int num) {
        return _relicData.GetContainer()[num - 1];
    }

    /// <summary>
    /// grade is cast to int before comparing, so callers pass the numeric value of the grade.
    /// </summary>
    public List<RELIC_DATA> GetRelicDataByGrade(int grade) {
        List<RELIC_DATA> list = new List<RELIC_DATA>();
        for (int i = 0; i < _relicData.GetContainer().Count; i++) {
            if ((int)_relicData.GetContainer()[i].grade == grade) {
                list.Add(_relicData.GetContainer()[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// First row matching both id and grade; null when the pair is absent.
    /// </summary>
    public RELIC_DATA GetRelicData(int id, int grade) {
        for (int i = 0; i < _relicData.GetContainer().Count; i++) {
            if ((int) (_relicData.GetContainer()[i].grade) == grade && _relicData.GetContainer()[i].id == id) {
                return _relicData.GetContainer()[i];
            }
        }
         
        return null;
    }

    #endregion

    #region RelicGambleData

    /// <summary>
    /// relicCount is a 0-based position, so a count of 0 reads the first row, and a count equal to
    /// the row count throws.
    /// </summary>
    public RELIC_GAMBLE_DATA GetRelicGambleData(int relicCount)
    {
        return _relicGambleData.GetContainer()[relicCount];
    }
    #endregion

    #region ForgottenDungeonData

    public FORGOTTEN_DUNGEON_DATA GetForgottenDungeonData(int num) {
        return _forgottenDungeonData.GetContainer()[num - 1];
    }
    #endregion

    #region ForgottenDungeonBossData
    public FORGOTTEN_DUNGEON_BOSS_DATA GetForgottenDungeonBossData(int num) {
        return _forgottenDungeonBossData.GetContainer()[num - 1];
    }

    #endregion

    #region BifBossData
    public BIF_BOSS_DATA GetBifBossData(int num) {
        return _bifBossData.GetContainer()[num-1];
    }

    /// <summary>
    /// Row count, the highest valid num for GetBifBossData.
    /// </summary>
    public int GetBifBossCount() {
        return _bifBossData.GetContainer().Count;
    }
    #endregion

    #region EquipmentData
    public EQUIPMENT_DATA GetEquipmentData(int num) {
        return _equipmentData.GetContainer()[num - 1];
    } 

        #endregion

    /// <summary>
    /// 0 always counts as existing; any other index exists when it does not exceed the row count.
    /// With 5 rows, 5 gives true and 6 gives false; a negative index also gives true, since Count
    /// &lt; negative is false.
    /// </summary>
    public bool ExistTutorial(int currentTutorialIndex) {
        if (currentTutorialIndex == 0)
        {
            return true;
        }
        else {
            if (_tutorialData.GetContainer().Count < currentTutorialIndex) {
                return false;
            } else {
                return true;
            }
        }
    }
    
    /// <summary>
    /// Reverses the asset encryption: Base64 decode, AES in ECB mode with PKCS7 padding, then UTF-8
    /// decode. Malformed Base64 makes Convert.FromBase64String throw FormatException.
    /// </summary>
    public static string Decrypt(string toDecrypt, string key) {
        var keyArray = UTF8Encoding.UTF8.GetBytes(key);
        var toDecryptArray = Convert.FromBase64String(toDecrypt);

        var rijndael = new RijndaelManaged();
        rijndael.Key = keyArray;
        // ECB uses no IV, so only the key has to match the one used to encrypt.
        rijndael.Mode = CipherMode.ECB;
        rijndael.Padding = PaddingMode.PKCS7;

        var cTransform = rijndael.CreateDecryptor();
        // The whole ciphertext goes through one TransformFinalBlock call, which also strips the
        // PKCS7 padding.
        var resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

        return UTF8Encoding.UTF8.GetString(resultArray);
    }
}
