/*
 * Reads the Level and Stage columns of each row into a PLAY_MODE_DATA and appends it to the
 * inherited _container, creating the list on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayModeData : Data<PLAY_MODE_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<PLAY_MODE_DATA>();
		}

		Debug.Log("=================PlayModeData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			PLAY_MODE_DATA tempStructure = new PLAY_MODE_DATA();
			tempStructure.level = GetInt(dicTemp["Level"]);
			// Stage is rounded up before the cast, so a cell of 3.2 loads as 4 and 3.0 stays 3.
			tempStructure.stage = (int)Mathf.Ceil(GetFloat(dicTemp["Stage"]));
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
