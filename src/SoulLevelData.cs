/*
 * Reads each row's Level and Soul into a SOUL_LEVEL_DATA and appends it to the inherited
 * _container, creating the list if it is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoulLevelData : Data<SOUL_LEVEL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<SOUL_LEVEL_DATA>();
		}
		Debug.Log("=================SoulLevelData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			SOUL_LEVEL_DATA tempStructure = new SOUL_LEVEL_DATA();
			tempStructure.level = GetInt(dicTemp["Level"]);
			// Soul is floored but kept as a double, so values beyond the int range still load; for
			// example, 12.9 becomes 12.
			tempStructure.soul = System.Math.Floor(double.Parse(dicTemp["Soul"].ToString()));
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
