/*
 * Reads each row's Level, Value and Exp into a GOD_WING_PSKILL_DATA and appends it in input order,
 * so a second call adds the rows again. Exp is parsed as a double, and a missing column throws
 * from the dictionary indexer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wing (feather) passive levels; the row count is the highest level.
/// </summary>
public class GodWindPSkillData : Data<GOD_WING_PSKILL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<GOD_WING_PSKILL_DATA>();
		}
		Debug.Log("=================GodWingPSkillData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			GOD_WING_PSKILL_DATA tempStructure = new GOD_WING_PSKILL_DATA();
			tempStructure.level = GetInt(dicTemp["Level"]);
			tempStructure.value = GetInt(dicTemp["Value"]);
			tempStructure.exp = double.Parse(dicTemp["Exp"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
