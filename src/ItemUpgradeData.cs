using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Upgrade value and chance per upgrade level; the Index column holds the level as text.
/// </summary>
public class ItemUpgradeData : Data<ITEM_UPGRADE_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<ITEM_UPGRADE_DATA>();
		}
		Debug.Log("=================ItemUpgradeData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			ITEM_UPGRADE_DATA tempStructure = new ITEM_UPGRADE_DATA();
			tempStructure.index = dicTemp["Index"].ToString();
			tempStructure.value = GetInt(dicTemp["Value"]);
			tempStructure.chance = GetInt(dicTemp["Chance"]);
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}

	/// <summary>
	/// Null when no row has that index.
	/// </summary>
	public ITEM_UPGRADE_DATA GetItemUpgradeData(string num)
	{
		for(int i = 0; i < _container.Count; ++i)
		{
			if(_container[i].index == num)
				return _container[i];
		}
		return null;
	}

	public ITEM_UPGRADE_DATA GetItemUpgradeData(Item item, int upgrade)
	{
		return GetItemUpgradeData(upgrade.ToString());
	}

	/// <summary>
	/// 0 when the level has no row.
	/// </summary>
	public int GetItemUpgradeValue(Item item, int upgrade)
	{
		ITEM_UPGRADE_DATA data = GetItemUpgradeData(item, upgrade);
		if(data == null)
			return 0;
		return data.value;
	}
}
