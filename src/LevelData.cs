using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row n holds the gold that takes a hero from level n to level n + 1.
/// </summary>
public class LevelData : Data<LEVEL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<LEVEL_DATA>();
		}
		Debug.Log("=================LevelData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			LEVEL_DATA tempStructure = new LEVEL_DATA();
			tempStructure.level = GetInt(dicTemp["Level"]);
			tempStructure.gold = double.Parse(dicTemp["Gold"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
