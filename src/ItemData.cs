using System.Collections.Generic;
using UnityEngine;

public class ItemData : Data<ITEM_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<ITEM_DATA>();
		}
		Debug.Log("=================ItemData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			ITEM_DATA tempStructure = new ITEM_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.index = dicTemp["Index"].ToString();
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}

	/// <summary>
	/// Looks the row up by its Num; null when no row has it.
	/// </summary>
	public ITEM_DATA GetItemData(int num)
	{
		for(int i = 0; i < _container.Count; ++i)
		{
			if(_container[i].num == num)
				return _container[i];
		}
		return null;
	}

	/// <summary>
	/// Looks the row up by its Index, e.g. "UpStone"; null when no row has it.
	/// </summary>
	public ITEM_DATA GetItemData(string index)
	{
		for(int i = 0; i < _container.Count; ++i)
		{
			if(_container[i].index == index)
				return _container[i];
		}
		return null;
	}
}
