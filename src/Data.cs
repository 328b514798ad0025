/*
 * Provides the shared base for the table classes. Each derived InitData appends parsed rows to the
 * protected _container list, and callers then read a row by 1-based position with GetData or take
 * the whole list with GetContainer. GetInt, GetFloat and GetString normalize raw cell objects
 * before they are stored, and Print logs every public field of a row through reflection. The row
 * classes below only hold fields; several size their arrays to match the column loops that fill
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

//구조체방식 Data
public class Data<C>
{
	/// <summary>
	/// Null until a derived InitData runs. InitData appends, so a second call keeps the old rows
	/// and adds the new ones after them.
	/// </summary>
	protected List<C> _container;
	
	/// <summary>
	/// Looks up by position, not by a num field: GetData(1) returns _container[0]. Zero, negative
	/// or too-large values throw ArgumentOutOfRangeException, and a call before InitData throws
	/// NullReferenceException.
	/// </summary>
	public C GetData(int num)
	{
		//num은 1부터 시작함
		return _container[num - 1];
	}

	/// <summary>
	/// Empty and "None" cells both give -1, which the skill loops use as a not-set marker.
	/// Otherwise spaces are removed and everything from the first dot on is dropped: " 12.9 "
	/// becomes "12" and returns 12, and "-3.5" returns -3. Text that still isn't an integer,
	/// including ".5", throws FormatException.
	/// </summary>
	public int GetInt(object value)
	{
		if (value.ToString() == string.Empty)
			return -1;

		if (value.ToString() == "None")
			return -1;
		
		string strVal = value.ToString().Replace (" ", string.Empty);
		strVal = strVal.Split('.') [0];
		return int.Parse(strVal);
	}

	/// <summary>
	/// Only spaces are removed before float.Parse; an empty cell throws FormatException instead of
	/// returning -1 as GetInt does.
	/// </summary>
	public float GetFloat(object value)
	{
		string strVal = value.ToString().Replace (" ", string.Empty);
		return float.Parse(strVal);
	}

	/// <summary>
	/// Turns the two-character sequence backslash-n into a real newline, so table text can carry
	/// line breaks.
	/// </summary>
	public string GetString(object value)
	{
		string strVal = value.ToString().Replace ("\\n", "\n");

		return strVal;
	}

	/// <summary>
	/// Returns the live list, so changes made through it are seen by GetData.
	/// </summary>
	public List<C> GetContainer()
	{
		return _container;
	}

	/// <summary>
	/// Builds one log line from the type name and each public field as "name - value". Arrays print
	/// as their type name, not their contents. A type with no public fields throws at
	/// classFields[0].
	/// </summary>
	public void Print(object data)
	{
		System.Type type = data.GetType ();
		
		FieldInfo[] classFields = type.GetFields();
		
		string print = classFields [0].ReflectedType.FullName + " : ";
		
		for(int i = 0; i < classFields.Length; i++)
		{
			print += classFields [i].Name + " - " + classFields [i].GetValue (data) + " , ";
		}
		
		Debug.Log (print);
	}
}

public class CHARACTER_DATA
{
	public int num;

	public string index;

	public string iconImage;
	public string cardImage;

	public string name;
	public string Type;
	public EAttackType attackType;

	public string sex;
	public EJob   job;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt grade;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt tap;
	public float tapRatio;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt attack;
	public float attackRatio;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt ac;
	public float acRatio;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt mr;
	public float mrRatio;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp;
	public float hpRatio;

	public float attackSpeed;

	public int critical;
	public int criticalDamage;

	public int defenceCut;
	public int bossAttack;

	public int damageRes;

	/// <summary>
	/// Six slots each, matching the A_Skill1-6 and P_Skill1-6 loops in CharacterData.InitData; -1
	/// marks an empty slot.
	/// </summary>
	public int[] activeSkill = new int[6];
	public int[] passiveSkill = new int[6];
}

public class FIELD_DATA
{
	public int num;

	public string index;

	public string name;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt waveCount;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bossDBNum;
	public double gold1Value;
	public double gold2Value;
	public double bossGoldValue;

	/// <summary>
	/// These drop arrays are allocated with three slots each when the row is constructed, so a new
	/// row never has null drop arrays.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] dropDBNum = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] dropChance = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] dropValue = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] bossDropDBNum = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] bossDropChance = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] bossDropValue = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] halfBossDropDBNum = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] halfBossDropChance = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] halfBossDropValue = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[3];

	public string bg;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] mon = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[6];

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt scrollDBNum;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt scrollChance;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt scrollValue;
}

public class GUARDIAN_LEVEL_DATA
{
	public int level;
	public double Exp;
}

//스테이지 몬스터
public class MONSTER_DATA
{
	public int num;

	public string index;

	public string name;
	public EMonsterType type;

	public ESex sex;
	public int level;
	public EAttackType attackType;

	public double attack;
	public float attackRatio;

	public int ac;
	public float acRatio;

	public int mr;
	public float mrRatio;

	public double hp;
	public int hpRatio;

	public float attackSpeed;

	public int critical;
	public int criticalDamage;

	public string animationTag;
	public int height;

	public int skillChance;
	public int[] activeSkill = new int[3];
	public int[] passiveSkill = new int[3];
}

public class RELIC_DATA
{	
	public int num;

	public int id;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt grade;

	public string index;

	public string icon;

	public string name;
	public string description;
	public ESkillStat type;

	public ESkillTarget target;

	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value;
	public float valueRatio;
}

public class RELIC_GAMBLE_DATA 
{
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt relic;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble price;
}

public class FORGOTTEN_DUNGEON_DATA 
{
	public int num;

	public string index;

	public string name;

	public int bossDBNum;

	public int relicPoint;

	public string bg;

	/// <summary>
	/// Each drop array has five slots here, against three in FIELD_DATA.
	/// </summary>
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] dropDBNum = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[5];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] dropChance = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[5];
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] dropValue = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[5];
}

public class FORGOTTEN_DUNGEON_BOSS_DATA
{
	public string icon;

	public int num;

	public string index;

	public string name;
	public EMonsterType type;

	public ESex sex;
	public int level;
	public EAttackType attackType;

	public double attack;
	public float attackRatio;

	public int ac;
	public float acRatio;

	public int mr;
	public float mrRatio;

	public double hp;
	public int hpRatio;

	public float attackSpeed;

	public int critical;
	public int criticalDamage;

	public string animationTag;
	public int height;

	public int skillChance;
	/// <summary>
	/// Three active and five passive slots; the two arrays differ in length.
	/// </summary>
	public int[] activeSkill = new int[3];
	public int[] passiveSkill = new int[5];
}

//장착아이템 옵션 문서화
public class ITEM_OPTION_DATA
{
	public int num;
	public string name;
	public int value;
	public EOptionGrade optionGrade;
	public EItemOptionType optionType;
}


//강화 확률 문서화 index는 강화수치
public class ITEM_UPGRADE_DATA
{
	public string index;
	public int value;
	public int chance;
}

//성급 데이터 문서화 index는 성급 수치
public class STAR_GRADE_DATA
{
	public int grade;
	public int value;

	public int exp;
	public int upExp;
}
