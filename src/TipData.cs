/*
 * Reads each row's number and text key, resolves the text through TextManager into a TIP_DATA, and
 * appends it to the inherited _container, creating the list if needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TipData : Data<TIP_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<TIP_DATA>();
		}

		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			TIP_DATA tempStructure = new TIP_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Text"].ToString());
		Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
