/*
 * Loads item option rows (name through TextManager, value, and grade and type enums) into the
 * container, then serves them by num through GetData, or at random within one grade.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemOptionData : Data<ITEM_OPTION_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<ITEM_OPTION_DATA>();
		}
		Debug.Log("=================ItemOptionData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			ITEM_OPTION_DATA tempStructure = new ITEM_OPTION_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.value = GetInt(dicTemp["Value"]);
			tempStructure.optionGrade = Enums.GetEnums<EOptionGrade>(dicTemp["Grade"].ToString());
			tempStructure.optionType = Enums.GetEnums<EItemOptionType>(dicTemp["Type"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}

	public ITEM_OPTION_DATA GetItemOptionData(int num)
	{
		return GetData(num);
	}

	/// <summary>
	/// A random row of the given grade; null when the grade has none.
	/// </summary>
	public ITEM_OPTION_DATA GetRandomItemOption(Item item, EOptionGrade optionGrade)
	{
		// Every row is filtered by grade on each call. Random.Range with ints excludes its upper
		// end, so the index runs from 0 to Count-1 and each matching row has equal odds, e.g. 1/3
		// each with three rows.
		List<ITEM_OPTION_DATA> list = new List<ITEM_OPTION_DATA>();
		for(int i = 0; i < _container.Count; ++i)
		{
			if(_container[i].optionGrade == optionGrade)
				list.Add(_container[i]);
		}
		if(list.Count == 0)
			return null;
		return list[Random.Range(0, list.Count)];
	}
}
