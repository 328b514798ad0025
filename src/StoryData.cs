/*
 * Builds one STORY_DATA per row, holding the number, stage, text resolved through TextManager, and
 * image index, then appends it to the inherited _container.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryData : Data<STORY_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<STORY_DATA>();
		}
		Debug.Log("=================StoryData=================");
		for (int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			STORY_DATA tempStructure = new STORY_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			// Stage is converted to a string before GetInt, whereas the other integer columns pass
			// the raw object.
			tempStructure.stage = GetInt(dicTemp["Stage"].ToString());
			tempStructure.text = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Text"].ToString());
			tempStructure.imageIndex = GetInt(dicTemp["ImageIndex"]);
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
