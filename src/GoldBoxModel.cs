using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GoldBoxModel : MonoBehaviour
{
	public SkeletonAnimation item;

	private bool end;

	public Text textGold;

	public static GoldBoxModel Create()
	{
		GameObject original = MonoSingleton<ResourceLoader>.Instance.LoadPrefab("GoldBoxModel");
		GameObject gameObject = UnityEngine.Object.Instantiate(original);
		GoldBoxModel component = gameObject.GetComponent<GoldBoxModel>();
		component.Initialize();
		return component;
	}

	public void Initialize()
	{
		end = false;
		textGold.gameObject.SetActive(false);
	}

	public void OnBtn()
	{
		if (end)
		{
			return;
		}
		FIELD_DATA fieldData = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum(UserDataAccessor.currentUser.currentStageValue));
		SkillStat totalSkillStat = MonoSingleton<BattleManager>.Instance.playerData.totalSkillStat;
		SkillStat totalRelicSkillStat = DataCalculator.Common.GetTotalRelicSkillStat();
		double num = 0.0;
		double value = DataCalculator.Common.GetTotalPassiveSkillStat().GetValue(ESkillTarget.Self, ESkillStat.GoldDrop) + totalRelicSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop);
		if (UserDataAccessor.currentUser.currentWave == fieldData.waveCount)
		{
			num = fieldData.bossGoldValue + fieldData.bossGoldValue * value / 100.0;
		}
		else if (UserDataAccessor.currentUser.currentStageValue % 10 > 5)
		{
			num = fieldData.gold2Value + fieldData.gold2Value * value / 100.0;
		}
		else
		{
			num = fieldData.gold1Value + fieldData.gold1Value * value / 100.0;
		}
		int num2 = (int)(MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("GoldUp") + (double)totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop) + (float)MonoSingleton<BattleManager>.Instance.playerData.GetGoldRate()) + totalRelicSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop);
		num2 += totalSkillStat.GetValue(ESkillTarget.Self, ESkillStat.GoldDrop);
		if (UserDataAccessor.currentUser.goldBufStartTimeValue != 0)
		{
			num2 += (int)MonoSingleton<DataManager>.Instance.GetShopData("G_Buff").count;
		}
		PLAY_MODE_SKILL_DATA playModeSkillData = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);
		if (playModeSkillData.type == ESkillStat.GoldDrop)
		{
			num2 += (int)((float)playModeSkillData.value + (float)playModeSkillData.ratio * (UserDataAccessor.currentUser.modeLevel - 1));
		}
		double gold = (num + num * (double)num2 / 100.0) * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GoldBox"));
		end = true;
		item.state.SetAnimation(0, "touch", false);
		textGold.text = TextSupport.ToFormatString(gold);
		textGold.gameObject.SetActive(true);
		StartCoroutine(EndCoroutine());
		new LogEventRequest().SetEventKey("acquire_goldbox").SetEventAttribute("gaingold", gold.ToString("0")).Send(delegate(LogEventResponse response)
		{
			if (!response.HasErrors)
			{
				UserData currentUser = UserDataAccessor.currentUser;
				currentUser.gold = (ObscuredDouble)((double)currentUser.gold + gold);
			}
			else
			{
				UnityEngine.Debug.Log("Error Saving Player Data...");
				UnityEngine.Debug.Log(response.Errors.GetString("error"));
				end = false;
				if (response.Errors.GetString("error") != string.Empty)
				{
					foreach (KeyValuePair<string, object> baseDatum in (IEnumerable<KeyValuePair<string, object>>)response.Errors.BaseData)
					{
						UnityEngine.Debug.Log($"{baseDatum.Key} : {baseDatum.Value}");
						if (baseDatum.Key == "error")
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(baseDatum.Value.ToString());
						}
						else
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(baseDatum.Value.ToString());
						}
					}
				}
				else
				{
					MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
				}
			}
		});
		MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.GoldBox);
	}

	private IEnumerator EndCoroutine()
	{
		yield return new WaitForSeconds(1.34f);
		base.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
