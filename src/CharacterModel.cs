/*
 * Ally battle model whose UpdateBattle adds a fixed-period auto-attack on top of the base buff and
 * debuff countdowns. SetCharacter fixes its index and table number, and FillData loads the attack
 * period that the countdown uses.
 */
using UnityEngine;

public class CharacterModel : BattleModelBase
{
    public CharacterModel()
    {
    }

    public void Awake()
    {
    }

    public void SetCharacter(int characterNum, int modelIndex)
    { 
        _modelIndex = modelIndex;
        SetModel(characterNum);
    }

    /// <summary>
    /// Sets only the model type; base.Init is not called here.
    /// </summary>
    public override void Init()
    {
        _modelType = EBattleModelType.Ally;
    }

    public virtual void FillData()
    {
        CharacterInfo character = UserDataAccessor.currentUser.GetCharacterInfo(id);
        _data.attackTime = DataCalculator.Character.GetAttackSpeed(character.id);
        // Starting the countdown full means the first attack comes one whole period after
        // FillData; LevelUp restarts it the same way.
        _data.attackTimer = _data.attackTime;
    }

    public override void UpdateBattle(float dt)
    {
        base.UpdateBattle(dt);

        _data.attackTimer -= dt;
        if (_data.attackTimer <= 0)
        {
            // Adding the period back keeps the overshoot. With attackTime 1.5, a timer at 0.1 and
            // dt 0.25, the timer becomes 1.35. Only one attack fires per call, even if dt is
            // longer than the period.
            _data.attackTimer += _data.attackTime;
            Attack();
        }
    }

    public override void Dead()
    {
        gameObject.SetActive(false);
        ClearBuf();
        ClearDebuf();
    }

    public override bool IsDead()
    {
        return false;
    }

    public override void ReceiveDamage(double damage)
    {
    }

    public override float GetAttackTag()
    {
        CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(DBNum);
        EquipmentOption option = DataCalculator.Character.GetTotalEquipmentOption(id);
        return 1.0f;
    }

    public override float GetSkillTag(int skillDBNum)
    {
        CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(DBNum);
        return 1.0f;
    }

    public virtual void LevelUp()
    {
        FillData();
    }

    public override void bloodSucking(int damage)
    {
        EquipmentOption option = DataCalculator.Character.GetTotalEquipmentOption(id);
        if(option.option[(int)EItemOptionType.BloodSucking] > 0)
        {
        }
    }

    public override void Attack()
    {
        // Does not call the base Attack, so _state and the animation stay unchanged here. The
        // attack is handed to BattleManager with this character's id.
        MonoSingleton<BattleManager>.Instance.PlayerAttack(id , false, -1, 100.0f);
    }

    public override double GetDamage(BattleModelBase targetModel)
    {
        return DataCalculator.Character.GetDamage(this, targetModel, 0);
    }

    public override bool GetHiSuccess(BattleModelBase targetModel)
    {
        return true;
    }
}
