/*
 * Builds one SKILL_DATA per row and appends it to the inherited _container, creating the list on
 * first use. Identifiers, level, crowd-control number, target count and Sp are integers. Value,
 * duration and cooldown stay floats. The stat type and target go through the Enums lookups, and
 * the name and description are resolved through TextManager. Each record is passed to Print before
 * it is added.
 */
using System.Collections.Generic;
using UnityEngine;

public class SKillData : Data<SKILL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<SKILL_DATA>();
		}
		Debug.Log("=================SkillData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

		    SKILL_DATA tempStructure = new SKILL_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.skillID = GetInt(dicTemp["Skill_Id"]);
			tempStructure.skillLevel = GetInt(dicTemp["Skill_Level"]);
			tempStructure.ccNum = GetInt(dicTemp["Cc"]);
			tempStructure.skillStat = Enums.GetEnums<ESkillStat>(dicTemp["Type"].ToString());
			tempStructure.value = GetFloat(dicTemp["Value"]);
			tempStructure.target = Enums.GetSkillTarget(dicTemp["Target"].ToString());
			tempStructure.skillDuration = GetFloat(dicTemp["Skill_Duration"]);
			tempStructure.manyAtk = GetInt(dicTemp["Many_Attack"]);
			tempStructure.coolTime = GetFloat(dicTemp["Cool_Time"]);
			tempStructure.sp = GetInt(dicTemp["Sp"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			// The icon name is taken with ToString rather than GetString, so the cell text is
			// stored unchanged.
			tempStructure.iconImage = dicTemp["Image_Icon"].ToString();
			Print(tempStructure);
			_container.Add(tempStructure);
		}
	}
}
