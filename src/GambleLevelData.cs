/*
 * Loads the gamble level table: each row's Level and Exp (parsed as a double) go into one
 * GAMBLE_LEVEL_DATA, which is logged and appended in input order to a container that a second call
 * adds to.
 */
using System.Collections.Generic;
using UnityEngine;

public class GambleLevelData : Data<GAMBLE_LEVEL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<GAMBLE_LEVEL_DATA>();
		}
		Debug.Log("=================GambleLevelData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			GAMBLE_LEVEL_DATA tempStructure = new GAMBLE_LEVEL_DATA();
			tempStructure.level = GetInt(dicTemp["Level"]);
			tempStructure.exp = double.Parse(dicTemp["Exp"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
