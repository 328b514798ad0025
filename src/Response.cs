/*
 * Holds the response data shapes. Each Serializable class is a set of public fields with no logic,
 * which Unity's serializer can fill or write. The four shop replies repeat the same buff-time and
 * cash fields, and RadarInfo recurs across raid and stone replies. Amounts such as gold and magi
 * are kept as strings, so callers must parse them before doing arithmetic.
 */
using UnityEngine;

/// <summary>
/// Has no members, and none of the classes below inherit from it.
/// </summary>
public class Response : MonoBehaviour
{
		
}

/// <summary>
/// Public fields are the serialized names, so renaming one changes the key it maps to.
/// </summary>
[System.Serializable]
public class ResponseNickname
{
	public string name;
}

[System.Serializable]
public class ResponseGatcha
{
	public bool gambleLevelUp;
	public int gambleExp;
	public int gambleLevel;
	/// <summary>
	/// Result is an array of CharacterInfo, while ResponseGoldLevelUp and ResponseCharacterLock
	/// carry a single one under the same name.
	/// </summary>
	public CharacterInfo[] Result;
}

[System.Serializable]
public class ResponseTime
{
	public long time;
}

[System.Serializable]
public class ResponseSetting
{
	public Setting setting;
}

[System.Serializable]
public class ResponseGoldLevelUp
{
	/// <summary>
	/// gold is a string, not a number; callers convert it before use.
	/// </summary>
	public string gold;
	public CharacterInfo Result;
}

[System.Serializable]
public class ResponseAcquireGoldbox
{
	public string gold;
}

[System.Serializable]
public class ResponseUseCoupon
{
	public string rewardType;
	/// <summary>
	/// rewardType is a string here, while COUPON_DATA stores its rewardType as an int.
	/// </summary>
	public double rewardCount;
}

[System.Serializable]
public class ResponseCharacterLock
{
	public CharacterInfo Result;
}

[System.Serializable]
public class ResponseShopBuy
{
	/// <summary>
	/// All four shop replies share shopPurchaseInfo, the buff start and total times as long, and
	/// cash. Only ResponseShopPurchase adds inventory and vip, and only ResponseShopRewardReceive
	/// adds rewardList.
	/// </summary>
	public System.Collections.Generic.List<ShopPurchaseInfo> shopPurchaseInfo;
	public long autoBufStartTime;
	/// <summary>
	/// autoBuftotalTime and goldBufTotalTime differ in capitalisation, and each serializes under
	/// its own spelling.
	/// </summary>
	public long autoBuftotalTime;
	public long goldBufStartTime;
	public long goldBufTotalTime;
	public int cash;
}

[System.Serializable]
public class ResponseShopPurchase
{
	public System.Collections.Generic.List<ShopPurchaseInfo> shopPurchaseInfo;
	public long autoBufStartTime;
	public long autoBuftotalTime;
	public long goldBufStartTime;
	public long goldBufTotalTime;
	public System.Collections.Generic.List<Item> inventory;
	public int cash;
	public bool vip;
}

[System.Serializable]
public class ResponseShopRewardReceive
{
	public System.Collections.Generic.List<ShopPurchaseInfo> shopPurchaseInfo;
	public long autoBufStartTime;
	public long autoBuftotalTime;
	public long goldBufStartTime;
	public long goldBufTotalTime;
	public int cash;
	public System.Collections.Generic.List<int> rewardList;
}

[System.Serializable]
public class ResponseUpdatePurchaseInfo
{
	public System.Collections.Generic.List<ShopPurchaseInfo> shopPurchaseInfo;
	public long autoBufStartTime;
	public long autoBuftotalTime;
	public long goldBufStartTime;
	public long goldBufTotalTime;
	public int cash;
}

[System.Serializable]
public class ResponseDead
{
	public int currentStage;
	public int currentWave;
}

[System.Serializable]
public class ResponseBifSlaveClear
{
	public BifInfo bifInfo;
	/// <summary>
	/// Both lists start empty rather than null, so they can be iterated before being filled.
	/// </summary>
	public System.Collections.Generic.List<ResponseDropInfo> dropList = new System.Collections.Generic.List<ResponseDropInfo>();
	public System.Collections.Generic.List<ResponseDropEquipmentInfo> equipList = new System.Collections.Generic.List<ResponseDropEquipmentInfo>();
}

[System.Serializable]
public class ResponseBifSlaveReset
{
	public BifInfo bifInfo;
}

[System.Serializable]
public class ResponseForgottenDungeonReset
{
	public ForgottenDungeonInfo dungeonInfo;
	public int cash;
}

[System.Serializable]
public class ResponseRebirth
{
	public int cash;
	public string magi;
	public string totalAcquireMagi;
	public int featherPassiveLevel;
	public double featherPassiveLeveExp;
}

[System.Serializable]
public class ResponseSquadChange
{
	/// <summary>
	/// Result lists uint values, while squadAuto lists bools; ResponseCharacterAuto sends squadAuto
	/// alone.
	/// </summary>
	public System.Collections.Generic.List<uint> Result;
	public System.Collections.Generic.List<bool> squadAuto;
}
[System.Serializable]
public class ResponseCharacterAuto
{
	public System.Collections.Generic.List<bool> squadAuto;
}

[System.Serializable]
public class ResponseDropInfo
{
	public int num;
	public int count;
}

[System.Serializable]
public class ResponseDropEquipmentInfo
{
	public int num;
	/// <summary>
	/// Equipment drops carry a uint id alongside num, whereas ResponseDropInfo carries a count.
	/// </summary>
	public uint id;
}

[System.Serializable]
public class ResponseRaidFind
{
	public int cash;
	/// <summary>
	/// RadarInfo appears in ResponseRaidFind, ResponseStoneSlotUpgrade,
	/// ResponseStoneInventoryExpand, ResponseRaidUpdate, ResponseStoneAdd and ResponseStoneGet.
	/// </summary>
	public RadarInfo radarInfo;
	public long time;
}

[System.Serializable]
public class ResponseRelicGatcha
{
	/// <summary>
	/// Holds both a relicList and a single relic, with relicPoint as a double.
	/// </summary>
	public System.Collections.Generic.List<Relic> relicList;
	public Relic relic;
	public double relicPoint;
}

[System.Serializable]
public class ResponseRelicResetAll
{
	/// <summary>
	/// ResponseRelicResetAll and ResponseRelicReset have identical fields.
	/// </summary>
	public int cash;
	public System.Collections.Generic.List<Relic> relicList;
	public double relicPoint;
}

[System.Serializable]
public class ResponseRelicReset
{
	public int cash;
	public System.Collections.Generic.List<Relic> relicList;
	public double relicPoint;
}

[System.Serializable]
public class ResponseRelicLock
{
	public Relic relicInfo;
}

[System.Serializable]
public class ResponseRelicUpgrade
{
	public Relic relicInfo;
	public double relicPoint;
	public double relicPiece;
}


[System.Serializable]
public class ResponseStoneSlotUpgrade
{
	public int cash;
	public RadarInfo radarInfo;
}

[System.Serializable]
public class ResponseStoneInventoryExpand
{
	public int cash;
	public RadarInfo radarInfo;
}

[System.Serializable]
public class ResponseRaidUpdate
{
	public RadarInfo radarInfo;
}

[System.Serializable]
public class ResponseStoneAdd
{
	public RadarInfo radarInfo;
	public string accumulatedMagi;
	public long time;
}

[System.Serializable]
public class ResponseStoneGet
{
	public RadarInfo radarInfo;
	public string magi;
	public string totalAcquireMagi;
}

[System.Serializable]
public class ResponseAchievementRewardGet
{
	public int cash;
	public int rewardCash;
	public System.Collections.Generic.List<int> achievementLevel;
}

[System.Serializable]
public class ResponseFeatherUpgrade
{
	public string magi;
	public int wingLevel;
}

[System.Serializable]
public class ResponseModeSelect
{
	public int modeIndex;
}

[System.Serializable]
public class ResponseSoulLevelUp
{
	public CharacterInfo info;
	public string magi;
}

[System.Serializable]
public class ResponseSoulReset
{
	public CharacterInfo info;
	public string magi;
	public int cash;
}

[System.Serializable]
public class ResponseCharacterUpgrade
{
	public CharacterInfo characterInfo;
	public System.Collections.Generic.List<Item> inventory;
	public System.Collections.Generic.List<EquipmentInfo> equipmentList;
	/// <summary>
	/// ResponseCharacterUpgrade and ResponseCharacterPromotion share their first three fields and
	/// differ only in this flag's name.
	/// </summary>
	public bool success;
}

[System.Serializable]
public class ResponseCharacterPromotion
{
	public CharacterInfo characterInfo;
	public System.Collections.Generic.List<Item> inventory;
	public System.Collections.Generic.List<EquipmentInfo> equipmentList;
	public bool promotion;
}

[System.Serializable]
public class ResponseNextWave
{
	/// <summary>
	/// gainGold and acquireMagi are strings, while totalAcquireFeather is a double.
	/// </summary>
	public string gainGold;
	public string acquireMagi;
	public int modeLevel;
	public int modeStage;
	public int currentStage;
	public int currentWave;
	public int maxStage;
	public bool rebirth;
	public double totalAcquireFeather;
	public CharacterInfo killCharacterInfo;
	/// <summary>
	/// Starts at -1, so it reads -1 whenever the deserialized data leaves it unset.
	/// </summary>
	public int findBifSlaveIndex = -1;
	public BifInfo bifInfo;
	public System.Collections.Generic.List<ResponseDropInfo> dropList = new System.Collections.Generic.List<ResponseDropInfo>();
}

[System.Serializable]
public class ResponseCharacterEquip
{
	public CharacterInfo characterInfo;
	/// <summary>
	/// Starts as an empty list rather than null.
	/// </summary>
	public System.Collections.Generic.List<EquipmentInfo> equipmentList = new System.Collections.Generic.List<EquipmentInfo>();
}
