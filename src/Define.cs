public enum EScene
{
	Town,
	Battle,
	None
}

// 성별
public enum ESex
{
	/// <summary>
	/// Count is written by hand and equals None's value, 2. A loop from 0 below Count visits every
	/// real member and never None. Adding a member means raising Count too; the same pattern holds
	/// in the enums below.
	/// </summary>
	Man = 0,
	Woman,
	None,
	Count = 2
}

// 직업 ( 직업군 )
public enum EJob
{
    Tanker = 0,
	Warrior,
	Mage,
	Ranger,
    Priest,
	None,
	Count = 5
}

// 무기타입
public enum EWeaponType
{
	/// <summary>
	/// None is 0 here, so default(EWeaponType) is None and the real members run 1 to 3. Count
	/// therefore shares Staff's value, not None's.
	/// </summary>
	None = 0,
	Sword,
	Bow,
	Staff,
	Count = 3
}

// 장비 부위
public enum EquipmentPart
{
	Weapon,		// 무기
	Body,		// 몸
	Ring,		// 반지
	Belt,		// 벨트
	Hat,		// 모자
	Neck,		// 목/아뮬렛
	None,
	Count = 6
}

// 등급
public enum EItemGrade
{
	/// <summary>
	/// Unlike EOptionGrade, the first real grade sits at 0, so default(EItemGrade) is Grade_0, not
	/// None.
	/// </summary>
	Grade_0,			// 일반
	Grade_1,			// 고급품
	Grade_2,			// 희귀
    Grade_3,            // 신화
    Grade_4,            // 전설
    None,
	Count = 5
}

// 장비타입
public enum EquipmentType
{
	Weapon,
	Defence,
	Accessory,
	None,
	Count = 3
}

// 전투 상태
public enum BattleState
{
	Story,
	WaitSelectPlayMode,
	WaitEnemy,
	Battle,
	BattleRaid,
	BattleForgottenDungeon,
    BattleBifBoss,
	RaidEnd,
	Wait,
	Tutorial,
    ServerCheck,
    None,
	Count = 11,
}

// 전투 참여 타입
public enum EBattleModelType
{
	Ally,			// 아군
	Enemy,			// 적
	None,
    /// <summary>
    /// Coune equals None's value, 2, as Count does in the other enums.
    /// </summary>
    Coune = 2
}

// 전투모델 상태
public enum BattleModelState
{
    Idle,				// 대기
	WaitAction,			// 액션 대기
	None,
	Count = 2
}

// 공격 타입 ( Command를 실행시키는 키값)
public enum ECommandType
{
    StartAttack,
	EndAttack,
	StartSkill,         // 스킬 시작 (사용자 조작으로 시작)
	EndSkill,
	Dead,               // 사망 처리
	None,
	Count = 5
}

// 이펙트 타입
public enum EEffectType
{
    /// <summary>
    /// 전사 근접전 이펙트
    /// </summary>
	WarriorHit,

    /// <summary>
    /// 마법사 원거리 이펙트
    /// </summary>
    MageHit,

    /// <summary>
    /// 원거리 원거리 이펙트
    /// </summary>
    RangerHit,
    
	None,
	Count = 3
}

// 보상 타입
public enum ERewardType
{
	Gold,		// 골드
	Cash,		// 캐쉬
    Magi,       // 마고
    None,
	Count = 3
}

public enum EProjectileType
{
    MageAttack,
    None,
    Count = 1
}

// 데미지 계산 방식
public enum EAttackType
{
    /// <summary>
    /// Worked example: AC 50 gives 100 / 150, about 0.67 of the damage, and AC 0 leaves it whole.
    /// MD applies MR the same way.
    /// </summary>
    AD,         //  AD / AC = 100 / (AC + 100)
    MD,         //  MD / MR = 100 / (MR + 100)
    Tap,
    Dot,

    /// <summary>
    /// 데미지 보정에 영향을 주지 않는 데미지 타입
    /// </summary>
    Skill,
    None,
    Count = 5
}

public enum EOptionGrade
{
    /// <summary>
    /// None is 0, so an unset option grade defaults to None. Legend and Count are both 5, so a loop
    /// below Count stops before Legend.
    /// </summary>
    None = 0,
	Magic,		// 마법
    Rare,	    // 레어
    Unique,     // 유니크
    Epic,       // 에픽
    Legend,     // 전설
	Count = 5
}

public enum EMonsterType
{
    Enemy,
    Boss,
    None,
    Count = 2
}

[System.Serializable]
public enum ENation
{
    West,
    East,
    None,
    Count = 2
}

/// <summary>
/// 보조 스킬
/// </summary>
public enum ESkillStat
{
    /// <summary>
    /// The 36 stats fill 0 to 35, so None and Count share the value 36.
    /// </summary>
    Ac,					// 방어력
    Mr,                 // 마법 방어
    Hp,                 // 체력
    Sp,                 // 스테미나

    Attack,             // 물리 공격력
    Attack_Type,        // 공격 타입
    Attack_Speed,		// 공격 속도 1.0 이 기본 속도

    Tap,				// 연타
    Defence,			// 스킬 지향 방어력

    GoldDrop,			// 골드 획득량 50.5 = 50.5 %	주요한 플레이 스타일이 파워레벨업을 유도하기 때문에 이 스텟은 배속된 스킬에 의존한다.
    Damage,				// 몹 공격력 50 = -50 %
    Boss_Attack,		// 보스킬 증폭 (보스몹에게 주는 데미지) 1.2 = 120 % 보스에게 주는 데미지가 20% 증가한다

    Purity,				// 순수 방어력 (원소 데미지를 제외한 데미지를 이만큼 제감 시킨다)

    TapDefenceHole,		// 연타에 대한 방어 구멍
    TapCritical,

    Critical,
    CriticalDamage,

    Fire,
    Ice,

    IceRes,			// A 원소에 대한 저항력(해당 원소로 인한 CC 상태이상 지속시간 저항)
    FireRes,		// B
    StunRes,
    PoisonRes,

    ADRes,			// 물리 저항력
    MDRes,			// 마법 저항력

    Magi,           // 마기 획득량

   DefenceHole,	    // 방어력 구멍 %
    AcHole,			// 방어력 구멍
    MrHole,			// 마법 방어력 구멍	% 대미지 계산방식 재조정 이후로 MDHole의 효과는 아예 % 계수로 변경되었음.
                    // MDHold = 1.0 이 기본 값이며 두배로 관통하고자 한다면 2.0 을 입력하면 된다.
    StunDamage,     // 스턴 피해 변화량 (1 = 100%)
    IceDamage,      // 얼음 피해 변화량 (1 = 100%)
    FireDamage,     // 화염 피해 변화량 (1 = 100%)
    SPRegen,        // 스탯 회복량 변화 퍼센트 ( 1 = 100 %)

    HPRes,          // 체력 저항 (회복 효과가 깎인다.)

    RelicPointDrop, // 유물 획득양 증가

    StealHp,        // HP 흡수
    None,
	Count = 36
}


/// <summary>
/// 스킬 타겟
/// </summary>
public enum ESkillTarget
{
    Self,
    Enemy,
    Squad,
    AllyTanker,
    AllyWarrior,
    AllyMage,
    AllyRanger,
    AllyPriest,
    AllyAD,         // 물리 기반 아군 캐릭터
    AllyMD,         // 마법 기반 아군 캐릭터
    EnemyAD,        // 물리 기반 적 캐릭터
    EnemyMD,        // 마법 기반 적 캐릭터
    None,
    Count = 12
}

public enum EStageOption
{
	GoTown,
	LoopNextField,
	LoopStage,
	GoNextStage,
	None,
	Count = 4
}

public enum EnemyState
{
    Activate,
    Deactivate,
    None,
    Count = 2
}


public enum ECcState
{
    Stun,
    Ice,
    Fire,
    Poison,
    None,
    Count = 4
}

public enum DebufType
{
    Damage,
    DamageMaxHPRate,
    Airborne,
    Stun,
    None,
    Count = 4
}

public enum BufType
{
    HealPerSeconds,
    None,
    Count = 1
}

public enum EItemOptionType
{
	/// <summary>
	/// Each member has an explicit number, so inserting or reordering entries keeps the existing
	/// values. Count is 30, the same value as IncreseItemDrop rather than one past it.
	/// </summary>
	None = 0,

    IncreaseAttackPercent = 1,      // 물리공격력 % 증가
	IncreaseDefensePercent = 2,     // 물리방어력 % 증가
	IncreaseLifePercent = 3,        // 생명력 % 증가 (MAX HP)

    IgnoreDefense = 4,              // 방어력 무시

	IncreaseCriticalRate = 5,       // 치명타 확률 증가
	IncreaseCriticalDamage = 6,     // 치명타 대미지 증가
	IncreaseCriticalResist = 7,     // 치명타 저항 확률 증가

	FireAttack = 8,                 // 불 원소공격력
	IceAttack = 9,                  // 얼음 원소공격력
	ThunderAttack = 10,             // 번개 원소공격력

	FireResist = 11,                // 불 원소저항력	
	IceResist = 12,                 // 얼음 원소저항력
	ThunderResist = 13,             // 번개 원소저항력

	AttackByLevel = 14,		        // 레벨 당 물리공격력 증가
	DefenseByLevel = 15,	        // 레벨 당 물리방어력 증가
	LifeByLevel = 16,               // 레벨 당 생명력 증가

	BossAttack = 17,                // 보스데미지 증폭
	ReduceDamage = 18,              // 받는 피해 감소
	GainExp = 19,                   // 경험치 획득량 증가
	GainGold = 20,                  // 골드 획득량 증가

    IncreaseAttack = 21,            // 물리공격력 증가
	IncreaseDefense = 22,           // 물리방어력 증가
	IncreaseLife = 23,              // 생명력 증가

	IncreaseAttackSpeed = 24,       // 공격속도 증가

	BloodSucking = 25,              // 흡혈

	HPRegen = 26,                   // HP 회복
	SPRegen = 27,                   // SP 회복
	IncreaseHit = 28,               // 명중 증가
	IncreaseDodge = 29,             // 회피 증가
	IncreseItemDrop = 30,			// 아이템 획득량 증가

    Count = 30
}

public enum EAchievementType
{
	HighStage,
	SumStage,
	Soul,
    Magi,       // [Gpgs] 추가
	SoulLv,
    None,		// 그룹 목표
	Count = 5
}

public delegate void CALLBACK_GATCHA_ONE();
public delegate void CALLBACK_GATCHA_TEN();

public delegate void CALLBACK_SELECT_STONE(StoneInfo info);

public delegate void CALLBACK_SAVE(bool success);
public delegate void CALLBACK_LOAD(bool success);

public delegate void CALLBACK_ACQUIRE_ITEM(int itemDBNum, int count);

public delegate void CALLBACK_SHOP_ITEM();

public delegate void CALLBACK_REFRESH();

public delegate void CALLBACK_RAID_BOSS_SELECT(int index);

public delegate void CALLBACK_PROCESS_SOUL_TRANSITION();

public delegate void CALLBACK_AD_RESULT(bool success);

public delegate void CALLBACK_EQUIPMENT(uint id);

public delegate void CALLBACK_FAIL();

/// <summary>
/// one store purchase result callback
/// </summary>
/// <param name="errorCode">error code</param>
public delegate void CALLBACK_ONESTORE_FAIL(string errorCode);

/// <summary>
/// one store purchase result callback
/// </summary>
/// <param name="receipt">receipt</param>
/// <param name="productid">product id</param>
public delegate void CALLBACK_ONESTORE_SUCCESS(string receipt, string productid);
