/*
 * Builds achievement rows from parsed table rows. Each dictionary becomes one ACHIEVEMENT_DATA:
 * its enum type comes from the Index column, name and description are looked up through
 * TextManager, and numbers are read by the shared Data helpers. Each row is then logged and
 * appended in input order.
 */
using UnityEngine;
using System.Collections.Generic;

//업적 Data 문서화 id는 Data[Index]
public class AchievementData : Data<ACHIEVEMENT_DATA>
{
	public void InitData(Dictionary<string, object>[] arrKeyValueSet)
	{
		if (_container == null)
			_container = new List<ACHIEVEMENT_DATA>();

		Debug.Log ("=================AchievementData=================");

		for(int i = 0; i < arrKeyValueSet.Length; i++)
		{
			Dictionary<string,object> dicData=arrKeyValueSet[i];
			
			ACHIEVEMENT_DATA Data = new ACHIEVEMENT_DATA();

			// The Index cell must spell an EAchievementType member, or Enum.Parse throws.
			Data.achievementType = Enums.GetEnums<EAchievementType>(dicData["Index"].ToString());
			Data.name = MonoSingleton<TextManager>.Instance.GetText (dicData ["Name"].ToString());
			Data.description = MonoSingleton<TextManager>.Instance.GetText (dicData ["Ex"].ToString());

			Data.value = GetInt (dicData["Value"]);
			Data.valueRatio = GetInt (dicData["ValueRatio"]);
			Data.reward = GetInt (dicData["Reward"]);
			Data.rewardRatio = GetInt (dicData["RewardRatio"]);
			Data.maxLv = GetInt (dicData["MaxLv"]);

			Print (Data);

			_container.Add(Data);
		}

	}
}
