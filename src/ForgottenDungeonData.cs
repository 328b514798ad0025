using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row per dungeon floor, floor 1 first; the screens read floor 100 directly.
/// </summary>
public class ForgottenDungeonData : Data<FORGOTTEN_DUNGEON_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<FORGOTTEN_DUNGEON_DATA>();
		}
		Debug.Log("=================ForgottenDungeonData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			FORGOTTEN_DUNGEON_DATA tempStructure = new FORGOTTEN_DUNGEON_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.bossDBNum = GetInt(dicTemp["Boss"]);
			tempStructure.relicPoint = GetInt(dicTemp["RelicPoint"]);
			tempStructure.bg = GetString(dicTemp["Bg"]);

			// Every drop slot must name an item, since the callers look each one up.
			for(int a = 0; a < tempStructure.dropDBNum.Length; ++a)
			{
				string key = "Drop" + (a + 1);
				tempStructure.dropDBNum[a] = GetInt(dicTemp[key]);
				tempStructure.dropChance[a] = GetInt(dicTemp[key + "_Chance"]);
				tempStructure.dropValue[a] = GetInt(dicTemp[key + "_Quantity"]);
			}
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
