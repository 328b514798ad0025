/*
 * Spawns a tappable gold box that computes a gold reward on the first tap, shows it with a touch
 * animation and destroys itself 1.34 seconds later. The reward is reported to GameSparks as an
 * "acquire_goldbox" log event. The user's gold is increased only when that request returns without
 * errors.
 */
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

	/// <summary>
	/// Set on the first tap so that repeated taps add no more gold; a failed server request clears
	/// it again.
	/// </summary>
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
		double baseGold = 0.0;
		double goldDropBonus = DataCalculator.Common.GetTotalPassiveSkillStat().GetValue(ESkillTarget.Self, ESkillStat.GoldDrop) + totalRelicSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop);
		// The boss wave takes precedence. Otherwise, stage values whose last digit is above 5 use
		// gold2 (for example stage 17) and the rest use gold1 (for example stage 15). Each base
		// adds goldDropBonus as a percent: boss gold 100 with a bonus of 20 gives 120.
		if (UserDataAccessor.currentUser.currentWave == fieldData.waveCount)
		{
			baseGold = fieldData.bossGoldValue + fieldData.bossGoldValue * goldDropBonus / 100.0;
		}
		else if (UserDataAccessor.currentUser.currentStageValue % 10 > 5)
		{
			baseGold = fieldData.gold2Value + fieldData.gold2Value * goldDropBonus / 100.0;
		}
		else
		{
			baseGold = fieldData.gold1Value + fieldData.gold1Value * goldDropBonus / 100.0;
		}
		// The purchase buff, squad skill and player gold rate are summed and truncated to int. The
		// relic, self-skill, shop buff and play-mode bonuses are then added as whole percents.
		int goldRate = (int)(MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("GoldUp") + (double)totalSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop) + MonoSingleton<BattleManager>.Instance.playerData.GetGoldRate()) + totalRelicSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.GoldDrop);
		goldRate += totalSkillStat.GetValue(ESkillTarget.Self, ESkillStat.GoldDrop);
		if (UserDataAccessor.currentUser.goldBufStartTimeValue != 0)
		{
			goldRate += (int)MonoSingleton<DataManager>.Instance.GetShopData("G_Buff").count;
		}
		PLAY_MODE_SKILL_DATA playModeSkillData = MonoSingleton<DataManager>.Instance.GetPlayModeSkillData(UserDataAccessor.currentUser.modeIndex);
		if (playModeSkillData.type == ESkillStat.GoldDrop)
		{
			// The play-mode bonus grows by ratio for each level above 1: value 10, ratio 2 and
			// level 4 add 16.
			goldRate += (int)(playModeSkillData.value + playModeSkillData.ratio * (UserDataAccessor.currentUser.modeLevel - 1));
		}
		// Example: base 120 with goldRate 50 gives 180, and a "GoldBox" multiplier of 3 (truncated
		// to int) makes 540.
		double gold = (baseGold + baseGold * goldRate / 100.0) * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GoldBox"));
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
				// The callback credits the captured gold, so the amount shown and the amount
				// credited are the same value.
				currentUser.gold = (ObscuredDouble)((double)currentUser.gold + gold);
			}
			else
			{
				UnityEngine.Debug.Log("Error Saving Player Data...");
				UnityEngine.Debug.Log(response.Errors.GetString("error"));
				end = false;
				if (response.Errors.GetString("error") != string.Empty)
				{
					foreach (KeyValuePair<string, object> kvPair in response.Errors.BaseData)
					{
						UnityEngine.Debug.Log($"{kvPair.Key} : {kvPair.Value}");
						if (kvPair.Key == "error")
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
						}
						else
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(kvPair.Value.ToString());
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
		// Holds 1.34 seconds while the touch animation and gold text play, then the object is
		// hidden and destroyed.
		yield return new WaitForSeconds(1.34f);
		base.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
