/*
 * Converts parsed CC table rows into CC_DATA entries, one per row in input order. The Type column
 * maps to an ESkillStat, and name and description are resolved through TextManager.
 */
using UnityEngine;
using System.Collections.Generic;

//CC기 데이타 문서화 id는 Data[num]
public class CCData : Data<CC_DATA> 
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if (_container == null)
			_container = new List<CC_DATA>();
		
		Debug.Log ("=================CCData=================");

		for(int i = 0; i < arrKeyValueSet.Length; i++)
		{	
			Dictionary<string,object> dicData=arrKeyValueSet[i];
			
			CC_DATA Data = new CC_DATA();

			// GetData looks rows up by position, not by this value, so rows must arrive ordered 1,
			// 2, 3 for Num to match.
			Data.num = GetInt (dicData["Num"]);
			Data.duration = GetInt (dicData["Duration"]);
			Data.skillStat = Enums.GetEnums<ESkillStat> (dicData["Type"].ToString());
			Data.value = GetInt (dicData["Value"]);
			Data.name = MonoSingleton<TextManager>.Instance.GetText (dicData ["Name"].ToString());
			Data.description = MonoSingleton<TextManager>.Instance.GetText (dicData ["Ex"].ToString());

			Print (Data);

			_container.Add(Data);
		}

	}
}
