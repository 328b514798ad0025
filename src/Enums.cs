/// <summary>
/// Converts table cell strings into enum values. GetEnums parses by member name through
/// System.Enum.Parse. The other methods each map fixed numeric codes, and for some values a text
/// label, onto one enum, and return that enum's None for anything unmatched.
/// </summary>
public class Enums
{
	static System.Collections.Generic.Dictionary<string, int> m_dicParsingJob;
	static System.Collections.Generic.Dictionary<string, int> m_dicParsingItemType;
	public Enums ()
	{
	}
	/// <summary>
	/// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name. It also
	/// accepts a numeric string and returns that value even if no member has it.
	/// </summary>
	public static T GetEnums<T>(string value)
	{
		return (T) System.Enum.Parse (typeof(T),value);
	}

	public static EJob GetJobType(string value)
	{
		switch(value) {
		// The Korean text label maps to Tanker as well as code "1".
		case "탱커":
		case "1":
			return EJob.Tanker;
		case "2":
			return EJob.Warrior;
		case "3":
			return EJob.Mage;
		case "4":
			return EJob.Ranger;
		case "5":
			return EJob.Priest;
		}
		return EJob.None;
	}

	public static ShopCostType GetShopCostType(string value)
	{
		// "0" is the only code for Money, and Soul has only its text label, with no number.
		switch(value) {
		case "0":
			return ShopCostType.Money;
		case "Ruby":
		case "1":
			return ShopCostType.Ruby;
		case "Magi":
		case "2":
			return ShopCostType.Magi;
		case "Ticket1":
		case "3":
			return ShopCostType.NormalTicket;
		case "Ticket2":
		case "4":
			return ShopCostType.EliteTicket;
		case "UpStone":
		case "5":
			return ShopCostType.UpgradeStone;
		case "GradeStone":
		case "6":
			return ShopCostType.PromotionStone;
		case "Soul":
			return ShopCostType.Soul;
		}
		return ShopCostType.None;
	}

	/// <summary>
	/// Codes run from "1" to "12". Matching is exact, so " 3" or "03" gives None.
	/// </summary>
	public static ESkillTarget GetSkillTarget(string value)
	{
		switch(value) {
		case "1":
			return ESkillTarget.Self;
		case "2":
			return ESkillTarget.Enemy;
		case "3":
			return ESkillTarget.Squad;
		case "4":
			return ESkillTarget.AllyTanker;
		case "5":
			return ESkillTarget.AllyWarrior;
		case "6":
			return ESkillTarget.AllyMage;
		case "7":
			return ESkillTarget.AllyRanger;
		case "8":
			return ESkillTarget.AllyPriest;
		case "9":
			return ESkillTarget.AllyAD;
		case "10":
			return ESkillTarget.AllyMD;
		case "11":
			return ESkillTarget.EnemyAD;
		case "12":
			return ESkillTarget.EnemyMD;
		}
		return ESkillTarget.None;
	}

	public static EquipmentType GetEquipmentType(string value)
	{
		switch(value) {
		case "EW":
			return EquipmentType.Weapon;
		case "ED":
			return EquipmentType.Defence;
		case "EA":
			return EquipmentType.Accessory;
		}
		return EquipmentType.None;
	}
}
