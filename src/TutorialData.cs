/*
 * Converts each row into a TUTORIAL_DATA and appends it to the inherited _container, creating the
 * list on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialData : Data<TUTORIAL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<TUTORIAL_DATA>();
		}
		Debug.Log("=================TutorialData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			TUTORIAL_DATA tempStructure = new TUTORIAL_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			// The Text column is a key resolved through TextManager, and the result goes into the
			// field spelled desription.
			tempStructure.desription = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Text"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
