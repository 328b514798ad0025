/*
 * Converts each row into a RELIC_DATA and appends it to the inherited _container, which is created
 * on first use. Index and Icon are read with GetString, and name and description are resolved
 * through TextManager. The stat type and target are parsed from strings. Value is an integer,
 * while ValueRatio stays a float.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelicData : Data<RELIC_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<RELIC_DATA>();
		}
		Debug.Log("=================RelicData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			RELIC_DATA tempStructure = new RELIC_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.id = GetInt(dicTemp["RelicID"]);
			tempStructure.grade = GetInt(dicTemp["Grade"]);
			tempStructure.index = GetString(dicTemp["Index"]);
			tempStructure.icon = GetString(dicTemp["Icon"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			// Type and Target are passed through GetString before the enum lookups, unlike most
			// loaders, which use ToString directly.
			tempStructure.type = Enums.GetEnums<ESkillStat>(GetString(dicTemp["Type"]));
			tempStructure.target = Enums.GetSkillTarget(GetString(dicTemp["Target"].ToString()));
			tempStructure.value = GetInt(dicTemp["Value"]);
			tempStructure.valueRatio = GetFloat(dicTemp["ValueRatio"]);
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
