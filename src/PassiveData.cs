/*
 * Converts each input row into a PASSIVE_DATA and appends it to the inherited _container, creating
 * the list if it is null. The numeric columns go through GetInt, the stat type through the generic
 * enum lookup, and the target through GetSkillTarget. The name and the Ex text are resolved as
 * keys through TextManager. Unlike its sibling loaders, this method does not pass records to
 * Print.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveData : Data<PASSIVE_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<PASSIVE_DATA>();
		}
		Debug.Log("=================PassiveData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			PASSIVE_DATA tempStructure = new PASSIVE_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.skillID = GetInt(dicTemp["Skill_Id"]);
			tempStructure.skillLevel = GetInt(dicTemp["Skill_Level"]);
			tempStructure.iconImage = GetString(dicTemp["Image_Icon"]);
			tempStructure.ccNum = GetInt(dicTemp["Cc"]);
			tempStructure.skillStat = Enums.GetEnums<ESkillStat>(dicTemp["Type"].ToString());
			tempStructure.value = GetInt(dicTemp["Value"]);
			tempStructure.target = Enums.GetSkillTarget(dicTemp["Target"].ToString());
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			_container.Add(tempStructure);
		}
	}
}
