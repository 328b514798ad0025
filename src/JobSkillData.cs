using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Job passives: one row per job and level.
/// </summary>
public class JobSkillData : Data<JOB_SKILL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<JOB_SKILL_DATA>();
		}
		Debug.Log("=================JobSkillData=================");
		for(int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			JOB_SKILL_DATA tempStructure = new JOB_SKILL_DATA();
			tempStructure.job = Enums.GetJobType(dicTemp["Job"].ToString());
			tempStructure.level = GetInt(dicTemp["Level"]);
			tempStructure.value = GetInt(dicTemp["Value"]);
			tempStructure.name = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Name"].ToString());
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}

	/// <summary>
	/// Null when the job has no row at that level (level 0 included).
	/// </summary>
	public JOB_SKILL_DATA GetJobSkillData(EJob job, int level)
	{
		for(int i = 0; i < _container.Count; ++i)
		{
			if(_container[i].job == job && _container[i].level == level)
				return _container[i];
		}
		return null;
	}
}
