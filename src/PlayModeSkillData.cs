/*
 * Builds one PLAY_MODE_SKILL_DATA per row and appends it to the inherited _container, which is
 * created if null. Type uses the generic ESkillStat lookup and Target uses GetSkillTarget.
 * Description text is resolved through TextManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayModeSkillData : Data<PLAY_MODE_SKILL_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if(_container == null)
		{
			_container = new List<PLAY_MODE_SKILL_DATA>();
		}

		Debug.Log("=================PlayModeSkillData=================");
		for (int i = 0; i < arrKeyValueSet.Length; ++i)
		{
			Dictionary<string, object> dicTemp = arrKeyValueSet[i];

			PLAY_MODE_SKILL_DATA tempStructure = new PLAY_MODE_SKILL_DATA();
			tempStructure.num = GetInt(dicTemp["Num"]);
			tempStructure.type = Enums.GetEnums<ESkillStat>(dicTemp["Type"].ToString());
			tempStructure.target = Enums.GetSkillTarget(dicTemp["Target"].ToString());
			// Value and Ratio are kept as floats, so fractional cells keep their decimals.
			tempStructure.value = GetFloat(dicTemp["Value"]);
			tempStructure.ratio = GetFloat(dicTemp["Ratio"]);
			tempStructure.description = MonoSingleton<TextManager>.Instance.GetText(dicTemp["Ex"].ToString());
			Print(tempStructure);

			_container.Add(tempStructure);
		}
	}
}
