/// <summary>
/// Stats of the items a hero has equipped, each with its upgrade bonus as PopupEquipmentInfo shows
/// it: only the item's first positive stat, in the order attack, AC, MR, HP, gets the bonus, one
/// EW_UpValue{n} (weapons' attack) or ED_UpValue{n} (the other stats) per upgrade level n,
/// truncated to int.
/// </summary>
public class EquipmentStat
{
    private double _attack;
    private double _ac;
    private double _mr;
    private double _hp;

    public void Init(uint characterId)
    {
        _attack = 0;
        _ac = 0;
        _mr = 0;
        _hp = 0;

        CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterId);
        // A slot value of 0 means empty; any other value is an equipment id.
        for (int i = 0; i < characterInfo.equipment.Length; i++)
        {
            if (characterInfo.equipment[i] == 0)
                continue;

            EquipmentInfo info = UserDataAccessor.currentUser.GetEquipmentInfo(characterInfo.equipment[i]);
            EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData((int)info.dbnumValue);

            double attack = data.attack;
            double ac = data.ac;
            double mr = data.mr;
            double hp = data.hp;

            if (attack > 0)
                attack += GetUpgradeBonus("EW_UpValue", info.upgradeValue);
            else if (ac > 0)
                ac += GetUpgradeBonus("ED_UpValue", info.upgradeValue);
            else if (mr > 0)
                mr += GetUpgradeBonus("ED_UpValue", info.upgradeValue);
            else if (hp > 0)
                hp += GetUpgradeBonus("ED_UpValue", info.upgradeValue);

            _attack += attack;
            _ac += ac;
            _mr += mr;
            _hp += hp;
        }
    }

    public double GetAttack()
    {
        return _attack;
    }

    public double GetAC()
    {
        return _ac;
    }

    public double GetMR()
    {
        return _mr;
    }

    public double GetHP()
    {
        return _hp;
    }

    private static int GetUpgradeBonus(string key, int upgrade)
    {
        int value = 0;
        for (int i = 1; i <= upgrade; i++)
        {
            value += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(key + i));
        }
        return value;
    }
}
