/// <summary>
/// Sort orders for List.Sort. UserData keeps its character and equipment lists ascending by id,
/// which SearchUtil's binary searches rely on.
/// </summary>
public class SortSuport
{
	public static int SortCharacterInfo(CharacterInfo a, CharacterInfo b)
	{
		return a.id.CompareTo(b.id);
	}

	public static int SortEquipmentInfo(EquipmentInfo a, EquipmentInfo b)
	{
		return a.id.CompareTo(b.id);
	}
}
