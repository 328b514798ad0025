using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x0200037C RID: 892
public class RebirthUI : MonoBehaviour
{
	public void Awake()
	{
	}

	// Token: 0x06001A59 RID: 6745 RVA: 0x0000E689 File Offset: 0x0000C889
	public void OnEnable()
	{
		this.upgradeHideTime = 0f;
		this.btnUpgrade10.gameObject.SetActive(false);
		this.nodeArtifact.gameObject.SetActive(true);
		this.autoRebirthUI.gameObject.SetActive(false);
	}

	// Token: 0x06001A5A RID: 6746 RVA: 0x0005BC10 File Offset: 0x00059E10
	public void Initialize()
	{
		if (!this.init)
		{
			base.StartCoroutine(this.InitCoroutine());
		}
		if (this.upgradeHideTime <= 0f)
		{
			this.btnUpgrade10.gameObject.SetActive(false);
		}
		this.nodeAnimation.SetActive(false);
		MonoSingleton<BattleManager>.Instance._battleUI.btnRebirth.gameObject.SetActive(false);
		this.textUpgradeLv.text = "Lv" + UserDataAccessor.currentUser.wingLevel;
		// Price of the next single wing level: PriceLv1 + PriceRatio * (wingLevel - 1). With
		// PriceLv1 100, ratio 20 and wingLevel 3 this is 100 + 20*2 = 140. The ratio is truncated
		// to int here, while the base is parsed as double.
		this.textUpgradeMagi.text = TextSupport.ToFormatString(double.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (double)((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1)));
		double num = 0.0;
		// Sum of the next ten level prices, level by level. With PriceLv1 100, ratio 20 and
		// wingLevel 3: 140 + 160 + ... + 320 = 2300. This must stay in step with the loops in
		// OnBtnFeatherUpgrade10 and RequestUpgrade, or the shown price will differ from what is
		// charged.
		for (int i = 0; i < 10; i++)
		{
			num += (double)((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1 + i));
		}
		this.textUpgradeLv10.text = "Lv" + UserDataAccessor.currentUser.wingLevel;
		this.textUpgradeMagi10.text = TextSupport.ToFormatString(num);
		this.textAutoRebirth.text = MonoSingleton<TextManager>.Instance.GetText("Ares_237");
		this.textPassive.text = MonoSingleton<TextManager>.Instance.GetText("Ares_11") + "\n<color=yellow>" + this.GetPassivePurity() + "%</color>";
		this.textRelic.text = MonoSingleton<TextManager>.Instance.GetText("Ares_5") + "\n<color=yellow>" + this.GetRelicPurity() + "%</color>";
		this.textPurity.text = MonoSingleton<TextManager>.Instance.GetText("Ares_12") + "\n<color=yellow>" + this.GetPurity() + "%</color>";
		this.textFeatherCount.text = TextSupport.ToCommaString(this.GetFeather()) + " / " + TextSupport.ToCommaString((double)this.GetMaxFeather());
		this.textPassiveMagi.text = "<color=cyan>" + TextSupport.ToCommaString((double)this.GetPassivePurity() * this.GetFeather() / 100.0) + "</color>";
		this.textRelicMagi.text = "<color=cyan>" + TextSupport.ToCommaString((double)this.GetRelicPurity() * this.GetFeather() / 100.0) + "</color>";
		this.textPurityMagi.text = "<color=cyan>" + TextSupport.ToCommaString((double)this.GetPurity() * this.GetFeather() / 100.0) + "</color>";
		this.textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_153");
		this.textExplain2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_154");
		this.textRebirth.text = MonoSingleton<TextManager>.Instance.GetText("Ares_87");
		this.textRebirth10.text = MonoSingleton<TextManager>.Instance.GetText("Ares_20");
		this.textUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_17");
		this.textUpgrade10.text = MonoSingleton<TextManager>.Instance.GetText("Ares_224");
		// Total gain shown is feather * (passive + relic + base purity) / 100, which is the sum of
		// the three per-source lines above. For example, 1,000 feathers at 10% + 5% + 20% gives
		// 350.
		this.textGainMagi.text = TextSupport.ToCommaString(this.GetFeather() * (double)(this.GetPassivePurity() + this.GetRelicPurity() + this.GetPurity()) / 100.0);
		int num2 = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthPrice"));
		this.textRebirthCash.text = TextSupport.ToCommaString((double)num2);
		// Rebirth is only offered once the current stage reaches the RebirthStage setting; below
		// it, both the free and the cash button stay disabled.
		if ((int)UserDataAccessor.currentUser.currentStageValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthStage")))
		{
			this.btnRebirth.interactable = true;
			this.btnRebirth2x.interactable = true;
			return;
		}
		this.btnRebirth.interactable = false;
		this.btnRebirth2x.interactable = false;
	}

	// Token: 0x06001A5B RID: 6747 RVA: 0x0000E6C8 File Offset: 0x0000C8C8
	private IEnumerator InitCoroutine()
	{
		yield return null;
		this.nodeAnimation.SetActive(true);
		// The Complete handler is attached once, after one frame with the animation node briefly
		// active, so the skeleton state exists; init then stops Initialize from attaching it
		// again, which would run AnimationEndCallback twice per rebirth.
		this.anim.state.Complete += this.AnimationEndCallback;
		this.nodeAnimation.SetActive(false);
		this.init = true;
		yield break;
	}

	// Token: 0x06001A5C RID: 6748 RVA: 0x0000E6D7 File Offset: 0x0000C8D7
	public double GetFeather()
	{
		return (double)UserDataAccessor.currentUser.feather;
	}

	// Token: 0x06001A5D RID: 6749 RVA: 0x0000E6E9 File Offset: 0x0000C8E9
	public int GetMaxFeather()
	{
		// Feather cap grows linearly with wing level: MaxLv1 + MaxRatio * (wingLevel - 1). With
		// 500 and 100 at wingLevel 4, the cap is 800.
		return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingMaxLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingMaxRatio")) * (UserDataAccessor.currentUser.wingLevel - 1);
	}

	// Token: 0x06001A5E RID: 6750 RVA: 0x0005BFB0 File Offset: 0x0005A1B0
	public int GetPassivePurity()
	{
		SkillStat totalPassiveSkillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
		return totalPassiveSkillStat.GetValue(ESkillTarget.Self, ESkillStat.Purity);
	}

	// Token: 0x06001A5F RID: 6751 RVA: 0x0005BFD0 File Offset: 0x0005A1D0
	public int GetRelicPurity()
	{
		SkillStat totalRelicSkillStat = DataCalculator.Common.GetTotalRelicSkillStat();
		return totalRelicSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Purity);
	}

	// Token: 0x06001A60 RID: 6752 RVA: 0x0005BFF0 File Offset: 0x0005A1F0
	public int GetPurity()
	{
		return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartPurity")) + MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("PurityUp");
	}

	// Token: 0x06001A61 RID: 6753 RVA: 0x0005C028 File Offset: 0x0005A228
	public void OnBtnFeatherUpgrade()
	{
		int num = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1);
		if ((double)UserDataAccessor.currentUser.magi >= (double)num)
		{
			this.RequestUpgrade(1);
			return;
		}
		MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_88"), 2f);
	}

	// Token: 0x06001A62 RID: 6754 RVA: 0x0000E716 File Offset: 0x0000C916
	private IEnumerator HideUpgrade10()
	{
		this.upgradeHideTime = 3f;
		yield return new WaitForSeconds(this.upgradeHideTime);
		this.upgradeHideTime = 0f;
		this.btnUpgrade10.gameObject.SetActive(false);
		yield break;
	}

	// Token: 0x06001A63 RID: 6755 RVA: 0x0005C0B4 File Offset: 0x0005A2B4
	public void OnBtnFeatherUpgrade10()
	{
		double num = 0.0;
		int num2 = 10;
		for (int i = 0; i < num2; i++)
		{
			num += (double)((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1 + i));
		}
		if ((double)UserDataAccessor.currentUser.magi >= num)
		{
			this.RequestUpgrade(10);
			return;
		}
		MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_88"), 2f);
	}

	// Token: 0x06001A64 RID: 6756 RVA: 0x0005C178 File Offset: 0x0005A378
	public void RequestUpgrade(int count)
	{
		// request is never set to true in this class, so this guard does not block repeated taps.
		if (this.request)
		{
			return;
		}
		double num = 0.0;
		int num2 = count;
		for (int i = 0; i < num2; i++)
		{
			num += (double)((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1 + i));
		}
		// Level and magi change locally before the server logs the event. An error reply only
		// routes to HandleErrorCode and does not roll these values back.
		UserDataAccessor.currentUser.wingLevel += count;
		UserData currentUser = UserDataAccessor.currentUser;
		currentUser.magi = (double)currentUser.magi - num;
		this.Initialize();
		MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.levelup);
		// StopAllCoroutines restarts the 3-second hide timer so that rapid upgrades keep the x10
		// button visible. It also stops every other coroutine on this component, including
		// InitCoroutine if it is still pending.
		base.StopAllCoroutines();
		this.btnUpgrade10.gameObject.SetActive(true);
		base.StartCoroutine(this.HideUpgrade10());
		new LogEventRequest().SetEventKey("feather_upgrade").SetEventAttribute("count", count).Send(delegate(LogEventResponse response)
		{
			if (response.HasErrors)
			{
				Debug.Log("Error Saving Player Data...");
				Debug.Log(response.Errors.GetString("error"));
				this.request = false;
				if (response.Errors.GetString("error") != string.Empty)
				{
					foreach (KeyValuePair<string, object> keyValuePair in response.Errors.BaseData)
					{
						Debug.Log(string.Format("{0} : {1}", keyValuePair.Key, keyValuePair.Value));
						if (keyValuePair.Key == "error")
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
						}
						else
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
						}
					}
				}
				else
				{
					MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
				}
			}
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
		});
	}

	// Token: 0x06001A65 RID: 6757 RVA: 0x0005C2C4 File Offset: 0x0005A4C4
	public void OnBtnRebirth()
	{
		// rebirth stays true until AnimationEndCallback clears it, so a second tap is ignored
		// during the request and the animation. A server error clears it and gives the battle
		// back its state.
		if (this.rebirth)
		{
			return;
		}
		try
		{
			this.rebirth = true;
			BattleState state = MonoSingleton<BattleManager>.Instance.state;
			MonoSingleton<BattleManager>.Instance.state = BattleState.Wait;
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
			// The magi before the rebirth is captured so that, once the server answers, the
			// difference can be passed to playModeUI as the acquired amount.
			double magiValue = (double)UserDataAccessor.currentUser.magi;
			new LogEventRequest().SetEventKey("rebirth").SetEventAttribute("useCash", 0).Send(delegate(LogEventResponse response)
			{
				if (response.HasErrors)
				{
					Debug.Log("Error Saving Player Data...");
					Debug.Log(response.Errors.GetString("error"));
					this.rebirth = false;
					MonoSingleton<BattleManager>.Instance.state = state;
					if (response.Errors.GetString("error") != string.Empty)
					{
						foreach (KeyValuePair<string, object> keyValuePair in response.Errors.BaseData)
						{
							Debug.Log(string.Format("{0} : {1}", keyValuePair.Key, keyValuePair.Value));
							if (keyValuePair.Key == "error")
							{
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
							}
							else
							{
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
							}
						}
					}
					else
					{
						MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
					}
				}
				else
				{
					string json = response.ScriptData.JSON;
					ResponseRebirth responseRebirth = JsonUtility.FromJson<ResponseRebirth>(json);
					// Local progress is reset to the rebirth start state. Cash, magi, passive
					// level and total magi come from the server's reply rather than being computed
					// on the client.
					UserDataAccessor.currentUser.feather = 0.0;
					UserDataAccessor.currentUser.gold = 0.0;
					UserDataAccessor.currentUser.currentStageValue = 1;
					UserDataAccessor.currentUser.currentWave = 1;
					UserDataAccessor.currentUser.cashValue = responseRebirth.cash;
					UserDataAccessor.currentUser.magi = double.Parse(responseRebirth.magi);
					UserDataAccessor.currentUser.featherPassiveLevel = responseRebirth.featherPassiveLevel;
					UserDataAccessor.currentUser.featherPassiveLevelExp = responseRebirth.featherPassiveLeveExp;
					UserDataAccessor.currentUser.totalAcquireMagi = double.Parse(responseRebirth.totalAcquireMagi);
					UserDataAccessor.currentUser.totalAcquireMagi = double.Parse(responseRebirth.totalAcquireMagi);
					magiValue = (double)UserDataAccessor.currentUser.magi - magiValue;
					MonoSingleton<BattleManager>.Instance._battleUI.playModeUI.acquireMagi = magiValue;
					try
					{
						// The leaderboard takes an integer score. Parse or convert failures are
						// swallowed so the rest of the reset still runs, and a zero total is not
						// reported.
						long num = Convert.ToInt64(double.Parse(responseRebirth.totalAcquireMagi));
						if (num != 0L)
						{
							Social.ReportScore(num, "LEADERBOARD_ID_PLACEHOLDER_1", delegate(bool success)
							{
							});
						}
					}
					catch (Exception)
					{
					}
					// Every character goes back to level 1 with zero kills before the slots are
					// saved.
					for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
					{
						UserDataAccessor.currentUser.characterList[i].levelValue = 1;
						UserDataAccessor.currentUser.characterList[i].killCountValue = 0;
					}
					Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
					MonoSingleton<BattleManager>.Instance._battleUI.RemoveGoldBox();
					// The node must be active before SetAnimation. The Complete handler registered
					// in InitCoroutine then finishes the reset when the single non-looping play
					// ends.
					this.nodeAnimation.SetActive(true);
					TrackEntry entry = this.anim.state.SetAnimation(0, "animation", false);
					MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Rebirth);
					MonoSingleton<BattleManager>.Instance._battleUI.CheckAchievement();
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			});
		}
		catch (Exception ex)
		{
			// This catch only covers building and sending the request. Exceptions inside the
			// response callback happen later and are not caught here.
			MonoSingleton<PlayfabManager>.Instance.SendEvent("RebirthException", ex.Message + ":" + ex.StackTrace);
		}
	}

	// Token: 0x06001A66 RID: 6758 RVA: 0x0005C2F4 File Offset: 0x0005A4F4
	public void OnBtnRebirthCash()
	{
		if (this.rebirth)
		{
			return;
		}
		// The flag is set before the cash check and cleared again on the insufficient-cash path,
		// so a failed check does not lock the button.
		this.rebirth = true;
		int rebirthPrice = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthPrice"));
		// This is only a client-side check for the toast. The server event is sent with useCash 1
		// and returns the resulting cash.
		if ((int)UserDataAccessor.currentUser.cashValue < rebirthPrice)
		{
			MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2f);
			this.rebirth = false;
			return;
		}
		double magiValue = (double)UserDataAccessor.currentUser.magi;
		BattleState state = MonoSingleton<BattleManager>.Instance.state;
		MonoSingleton<BattleManager>.Instance.state = BattleState.Wait;
		MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
		new LogEventRequest().SetEventKey("rebirth").SetEventAttribute("useCash", 1).Send(delegate(LogEventResponse response)
		{
			if (response.HasErrors)
			{
				Debug.Log("Error Saving Player Data...");
				Debug.Log(response.Errors.GetString("error"));
				this.rebirth = false;
				MonoSingleton<BattleManager>.Instance.state = state;
				if (response.Errors.GetString("error") != string.Empty)
				{
					foreach (KeyValuePair<string, object> keyValuePair in response.Errors.BaseData)
					{
						Debug.Log(string.Format("{0} : {1}", keyValuePair.Key, keyValuePair.Value));
						if (keyValuePair.Key == "error")
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
						}
						else
						{
							MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
						}
					}
				}
				else
				{
					MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
				}
			}
			else
			{
				string json = response.ScriptData.JSON;
				ResponseRebirth responseRebirth = JsonUtility.FromJson<ResponseRebirth>(json);
				UserDataAccessor.currentUser.feather = 0.0;
				UserDataAccessor.currentUser.gold = 0.0;
				UserDataAccessor.currentUser.currentStageValue = 1;
				UserDataAccessor.currentUser.currentWave = 1;
				UserDataAccessor.currentUser.cashValue = responseRebirth.cash;
				UserDataAccessor.currentUser.magi = double.Parse(responseRebirth.magi);
				UserDataAccessor.currentUser.featherPassiveLevel = responseRebirth.featherPassiveLevel;
				UserDataAccessor.currentUser.featherPassiveLevelExp = responseRebirth.featherPassiveLeveExp;
				UserDataAccessor.currentUser.totalAcquireMagi = double.Parse(responseRebirth.totalAcquireMagi);
				magiValue = (double)UserDataAccessor.currentUser.magi - magiValue;
				MonoSingleton<BattleManager>.Instance._battleUI.playModeUI.acquireMagi = magiValue;
				try
				{
					long num = Convert.ToInt64(double.Parse(responseRebirth.totalAcquireMagi));
					if (num != 0L)
					{
						Social.ReportScore(num, "LEADERBOARD_ID_PLACEHOLDER_2", delegate(bool success)
						{
						});
					}
				}
				catch (Exception)
				{
				}
				for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
				{
					UserDataAccessor.currentUser.characterList[i].levelValue = 1;
					UserDataAccessor.currentUser.characterList[i].killCountValue = 0;
				}
				Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
				MonoSingleton<BattleManager>.Instance._battleUI.RemoveGoldBox();
				this.nodeAnimation.SetActive(true);
				TrackEntry entry = this.anim.state.SetAnimation(0, "animation", false);
				MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Rebirth);
				MonoSingleton<BattleManager>.Instance._battleUI.CheckAchievement();
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			}
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
		});
	}

	// Token: 0x06001A67 RID: 6759 RVA: 0x0000E725 File Offset: 0x0000C925
	public void OnBtnClose()
	{
		// Closing is refused past stage 500. When the auto-rebirth panel is open, close returns to
		// the artifact panel instead of hiding the screen.
		if ((int)UserDataAccessor.currentUser.currentStageValue > 500)
		{
			return;
		}
		if (this.autoRebirthUI.gameObject.activeSelf)
		{
			this.autoRebirthUI.gameObject.SetActive(false);
			this.nodeArtifact.gameObject.SetActive(true);
			return;
		}
		base.gameObject.SetActive(false);
		this.btnRebirth.gameObject.SetActive(true);
		MonoSingleton<BattleManager>.Instance._battleUI.btnRebirth.gameObject.SetActive(true);
	}

	// Token: 0x06001A68 RID: 6760 RVA: 0x0005C69C File Offset: 0x0005A89C
	public void AnimationEndCallback(TrackEntry entry)
	{
		// This runs when the rebirth animation completes. It clears gold and feathers again,
		// saves, and rebuilds the battle, then hides this screen and re-enables rebirth.
		Debug.Log("AnimationEndCallback");
		UserDataAccessor.currentUser.gold = 0.0;
		UserDataAccessor.currentUser.feather = 0.0;
		Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
		MonoSingleton<BattleManager>.Instance.Initialize();
		MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList();
		MonoSingleton<BattleManager>.Instance.WaitSelectPlayMode();
		base.gameObject.SetActive(false);
		MonoSingleton<BattleManager>.Instance._battleUI.btnRebirth.gameObject.SetActive(true);
		this.rebirth = false;
	}

	// Token: 0x06001A69 RID: 6761 RVA: 0x0000E746 File Offset: 0x0000C946
	public void OnBtnAutoRebirth()
	{
		this.nodeArtifact.gameObject.SetActive(false);
		this.autoRebirthUI.gameObject.SetActive(true);
		this.autoRebirthUI.Initialize();
	}

	// Token: 0x06001A6A RID: 6762 RVA: 0x0000E76F File Offset: 0x0000C96F
	private IEnumerator AnimationStartCoroutine()
	{
		// Waits until InitCoroutine has attached the Complete handler. Starting the animation
		// earlier would let it finish without triggering AnimationEndCallback.
		while (!this.init)
		{
			Debug.Log("Init : " + this.init);
			yield return null;
		}
		this.nodeAnimation.SetActive(true);
		yield return null;
		Debug.Log("Init : " + this.init);
		TrackEntry entry = this.anim.state.SetAnimation(0, "animation", false);
		yield break;
	}

	// Token: 0x04001860 RID: 6240
	public Text textUpgradeLv;

	// Token: 0x04001861 RID: 6241
	public Text textUpgradeMagi;

	// Token: 0x04001862 RID: 6242
	public Text textUpgradeLv10;

	// Token: 0x04001863 RID: 6243
	public Text textUpgradeMagi10;

	// Token: 0x04001864 RID: 6244
	public Text textFeatherCount;

	// Token: 0x04001865 RID: 6245
	public Button btnUpgrade10;

	// Token: 0x04001866 RID: 6246
	public Text textUpgrade;

	// Token: 0x04001867 RID: 6247
	public Text textUpgrade10;

	// Token: 0x04001868 RID: 6248
	public Text textRebirth;

	// Token: 0x04001869 RID: 6249
	public Text textRebirth10;

	// Token: 0x0400186A RID: 6250
	public Text textPassive;

	// Token: 0x0400186B RID: 6251
	public Text textRelic;

	// Token: 0x0400186C RID: 6252
	public Text textPurity;

	// Token: 0x0400186D RID: 6253
	public Text textPassiveMagi;

	// Token: 0x0400186E RID: 6254
	public Text textRelicMagi;

	// Token: 0x0400186F RID: 6255
	public Text textPurityMagi;

	// Token: 0x04001870 RID: 6256
	public Text textGainMagi;

	// Token: 0x04001871 RID: 6257
	public Text textRebirthCash;

	// Token: 0x04001872 RID: 6258
	public Text textExplain;

	// Token: 0x04001873 RID: 6259
	public Text textExplain2;

	// Token: 0x04001874 RID: 6260
	public Text textAutoRebirth;

	// Token: 0x04001875 RID: 6261
	public Button btnRebirth;

	// Token: 0x04001876 RID: 6262
	public Button btnRebirth2x;

	// Token: 0x04001877 RID: 6263
	public SkeletonAnimation anim;

	// Token: 0x04001878 RID: 6264
	public GameObject nodeAnimation;

	// Token: 0x04001879 RID: 6265
	public GameObject nodeArtifact;

	// Token: 0x0400187A RID: 6266
	public AutoRebirthUI autoRebirthUI;

	// Token: 0x0400187B RID: 6267
	private bool init;

	// Token: 0x0400187C RID: 6268
	private bool rebirth;

	// Token: 0x0400187D RID: 6269
	private bool request;

	// Token: 0x0400187E RID: 6270
	private float upgradeHideTime;
}
