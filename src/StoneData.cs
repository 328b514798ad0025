/*
 * Converts each row into a STONE_DATA holding a stone value and a min and max range, then appends
 * it to the inherited _container.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoneData : Data<STONE_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<STONE_DATA>();
		}
		Debug.Log("=================StoneData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			STONE_DATA tempStructure = new STONE_DATA();
			tempStructure.stone = GetInt(dicTemp["Stone"]);
			// Min and Max are parsed as floats and truncated, so 4.8 loads as 4.
			tempStructure.min = (int)float.Parse(dicTemp["Min"].ToString());
			tempStructure.max = (int)float.Parse(dicTemp["Max"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
