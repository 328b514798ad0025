/// <summary>
/// Option values of a hero's equipment, indexed by EItemOptionType. A new one holds zeros.
/// </summary>
public class EquipmentOption
{
    public int[] option = new int[(int)EItemOptionType.IncreseItemDrop + 1];

    public int GetAttack()
    {
        return option[(int)EItemOptionType.IncreaseAttack];
    }

    public int GetDefense()
    {
        return option[(int)EItemOptionType.IncreaseDefense];
    }
}
