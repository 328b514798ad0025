/*
 * Drives the rebirth panel: Initialize fills its labels from the current user, game-script tuning
 * values and skill stats, and enables rebirth only from a configured stage. The upgrade buttons
 * raise wingLevel and spend magi on the client, then log the upgrade to the server. The two
 * rebirth buttons send a rebirth event. On success the user is reset from the server reply and a
 * Spine animation plays. InitCoroutine subscribes AnimationEndCallback to that animation's
 * Complete event, and the callback rebuilds the battle and closes the panel. The rebirth flag
 * spans that whole chain, and upgradeHideTime tells Initialize whether the ten-level button is
 * inside its visible window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class RebirthUI : MonoBehaviour
{
	public void Awake()
	{
	}

	/// <summary>
	/// Clearing upgradeHideTime here means the next Initialize hides btnUpgrade10, and the panel
	/// opens on the artifact view with the auto-rebirth subpanel closed.
	/// </summary>
	public void OnEnable()
	{
		this.upgradeHideTime = 0f;
		this.btnUpgrade10.gameObject.SetActive(false);
		this.nodeArtifact.gameObject.SetActive(true);
		this.autoRebirthUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// Can be called repeatedly, including from RequestUpgrade after each purchase, so it rewrites
	/// every label from current data. Tuning values come from GetGameScriptData as strings and are
	/// parsed on each call.
	/// </summary>
	public void Initialize()
	{
		if (!this.init)
		{
			base.StartCoroutine(this.InitCoroutine());
		}
		// While HideUpgrade10 is counting down, upgradeHideTime is 3, so a refresh triggered by an
		// upgrade leaves the ten-level button showing.
		if (this.upgradeHideTime <= 0f)
		{
			this.btnUpgrade10.gameObject.SetActive(false);
		}
		this.nodeAnimation.SetActive(false);
		MonoSingleton<BattleManager>.Instance._battleUI.btnRebirth.gameObject.SetActive(false);
		this.textUpgradeLv.text = "Lv" + UserDataAccessor.currentUser.wingLevel;
		// The next single level costs PriceLv1 + PriceRatio × (wingLevel − 1); with PriceLv1 100,
		// ratio 20 and wingLevel 3 that is 140.
		this.textUpgradeMagi.text = TextSupport.ToFormatString(double.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1));
		double price10 = 0.0;
		// Sums the same formula over the next ten levels; with the numbers above the terms run
		// 140, 160 … 320 and total 2300.
		for (int i = 0; i < 10; i++)
		{
			price10 += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1 + i);
		}
		this.textUpgradeLv10.text = "Lv" + UserDataAccessor.currentUser.wingLevel;
		this.textUpgradeMagi10.text = TextSupport.ToFormatString(price10);
		this.textAutoRebirth.text = MonoSingleton<TextManager>.Instance.GetText("Ares_237");
		this.textPassive.text = MonoSingleton<TextManager>.Instance.GetText("Ares_11") + "\n<color=yellow>" + this.GetPassivePurity() + "%</color>";
		this.textRelic.text = MonoSingleton<TextManager>.Instance.GetText("Ares_5") + "\n<color=yellow>" + this.GetRelicPurity() + "%</color>";
		this.textPurity.text = MonoSingleton<TextManager>.Instance.GetText("Ares_12") + "\n<color=yellow>" + this.GetPurity() + "%</color>";
		// Shows owned feather against the cap from GetMaxFeather, which grows with wingLevel.
		this.textFeatherCount.text = TextSupport.ToCommaString(this.GetFeather()) + " / " + TextSupport.ToCommaString((double)this.GetMaxFeather());
		// Each source's share is its purity percent of the current feather, so 500 feather at 10%
		// shows 50.
		this.textPassiveMagi.text = "<color=cyan>" + TextSupport.ToCommaString(this.GetPassivePurity() * this.GetFeather() / 100.0) + "</color>";
		this.textRelicMagi.text = "<color=cyan>" + TextSupport.ToCommaString(this.GetRelicPurity() * this.GetFeather() / 100.0) + "</color>";
		this.textPurityMagi.text = "<color=cyan>" + TextSupport.ToCommaString(this.GetPurity() * this.GetFeather() / 100.0) + "</color>";
		this.textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_153");
		this.textExplain2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_154");
		this.textRebirth.text = MonoSingleton<TextManager>.Instance.GetText("Ares_87");
		this.textRebirth10.text = MonoSingleton<TextManager>.Instance.GetText("Ares_20");
		this.textUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_17");
		this.textUpgrade10.text = MonoSingleton<TextManager>.Instance.GetText("Ares_224");
		// Total magi a rebirth would give is feather × (passive + relic + base purity) / 100, so
		// 500 feather with 10, 5 and 20 percent gives 175.
		this.textGainMagi.text = TextSupport.ToCommaString(this.GetFeather() * (this.GetPassivePurity() + this.GetRelicPurity() + this.GetPurity()) / 100.0);
		int rebirthPrice = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthPrice"));
		this.textRebirthCash.text = TextSupport.ToCommaString((double)rebirthPrice);
		// Both rebirth buttons are usable only once the current stage reaches the configured
		// RebirthStage; below it they stay visible but disabled.
		if ((int)UserDataAccessor.currentUser.currentStageValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthStage")))
		{
			this.btnRebirth.interactable = true;
			this.btnRebirth2x.interactable = true;
			return;
		}
		this.btnRebirth.interactable = false;
		this.btnRebirth2x.interactable = false;
	}

	/// <summary>
	/// Waits one frame, then enables nodeAnimation just long enough to attach AnimationEndCallback
	/// to the skeleton's Complete event, and hides it again. Once this finishes, the init flag
	/// stops Initialize from starting it again.
	/// </summary>
	private IEnumerator InitCoroutine()
	{
		yield return null;
		this.nodeAnimation.SetActive(true);
		this.anim.state.Complete += this.AnimationEndCallback;
		this.nodeAnimation.SetActive(false);
		this.init = true;
		yield break;
	}

	public double GetFeather()
	{
		return (double)UserDataAccessor.currentUser.feather;
	}

	/// <summary>
	/// The feather cap is MaxLv1 + MaxRatio × (wingLevel − 1), with each parsed value truncated to
	/// int; with MaxLv1 1000, ratio 200 and wingLevel 3 the cap is 1400.
	/// </summary>
	public int GetMaxFeather()
	{
		return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingMaxLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingMaxRatio")) * (UserDataAccessor.currentUser.wingLevel - 1);
	}

	/// <summary>
	/// Purity from passive skills, read for the Self target.
	/// </summary>
	public int GetPassivePurity()
	{
		SkillStat totalPassiveSkillStat = DataCalculator.Common.GetTotalPassiveSkillStat();
		return totalPassiveSkillStat.GetValue(ESkillTarget.Self, ESkillStat.Purity);
	}

	/// <summary>
	/// Purity from relics, read for the Squad target.
	/// </summary>
	public int GetRelicPurity()
	{
		SkillStat totalRelicSkillStat = DataCalculator.Common.GetTotalRelicSkillStat();
		return totalRelicSkillStat.GetValue(ESkillTarget.Squad, ESkillStat.Purity);
	}

	/// <summary>
	/// Base purity from tuning plus any purchased PurityUp buff.
	/// </summary>
	public int GetPurity()
	{
		return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartPurity")) + MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("PurityUp");
	}

	/// <summary>
	/// Only checks that magi covers one level; RequestUpgrade recomputes the price and deducts it.
	/// </summary>
	public void OnBtnFeatherUpgrade()
	{
		int price = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1);
		if ((double)UserDataAccessor.currentUser.magi >= price)
		{
			this.RequestUpgrade(1);
			return;
		}
		MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_88"), 2f);
	}

	/// <summary>
	/// Keeps btnUpgrade10 up for three seconds; upgradeHideTime stays at 3 during the wait so
	/// Initialize does not hide the button early.
	/// </summary>
	private IEnumerator HideUpgrade10()
	{
		this.upgradeHideTime = 3f;
		yield return new WaitForSeconds(this.upgradeHideTime);
		this.upgradeHideTime = 0f;
		this.btnUpgrade10.gameObject.SetActive(false);
		yield break;
	}

	public void OnBtnFeatherUpgrade10()
	{
		double price = 0.0;
		for (int i = 0; i < 10; i++)
		{
			price += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1 + i);
		}
		if ((double)UserDataAccessor.currentUser.magi >= price)
		{
			this.RequestUpgrade(10);
			return;
		}
		MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_88"), 2f);
	}

	/// <summary>
	/// The price loop must run before wingLevel is raised, because each term reads the current
	/// level; raising it first would price the wrong levels. Level and magi change on the client at
	/// once, and the server call only logs the feather_upgrade event with the count.
	/// </summary>
	public void RequestUpgrade(int count)
	{
		if (this.request)
		{
			return;
		}
		double price = 0.0;
		for (int i = 0; i < count; i++)
		{
			price += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceLv1")) + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("GodWingPriceRatio")) * (UserDataAccessor.currentUser.wingLevel - 1 + i);
		}
		UserDataAccessor.currentUser.wingLevel += count;
		UserData currentUser = UserDataAccessor.currentUser;
		currentUser.magi = (double)currentUser.magi - price;
		this.Initialize();
		MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.levelup);
		// Stopping coroutines cancels any pending HideUpgrade10, so the three-second window
		// restarts from this upgrade.
		base.StopAllCoroutines();
		this.btnUpgrade10.gameObject.SetActive(true);
		base.StartCoroutine(this.HideUpgrade10());
		// The callback only reports errors through RequestManager and hides the indicator; it does
		// not touch wingLevel or magi.
		new LogEventRequest().SetEventKey("feather_upgrade").SetEventAttribute("count", count).Send(delegate(LogEventResponse response)
		{
			if (response.HasErrors)
			{
				Debug.Log("Error Saving Player Data...");
				Debug.Log(response.Errors.GetString("error"));
				this.request = false;
				// When the error field is non-empty, every entry in the error data is logged and
				// passed to HandleErrorCode; otherwise the whole error JSON is passed.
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
			// The battle state is saved and the battle held in Wait during the request, so an
			// error can restore the state that was running.
			BattleState state = MonoSingleton<BattleManager>.Instance.state;
			MonoSingleton<BattleManager>.Instance.state = BattleState.Wait;
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
			// Magi before the request. After success it is subtracted from the server's magi to
			// get the gain, so 1000 before and 1175 after gives 175 for playModeUI.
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
					// The server reply supplies cash, magi, feather passive level and lifetime
					// magi; feather, gold, stage and wave are reset on the client.
					ResponseRebirth responseRebirth = JsonUtility.FromJson<ResponseRebirth>(response.ScriptData.JSON);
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
						// Lifetime magi goes to the leaderboard only when it is non-zero; a parse
						// or conversion failure is swallowed so the rebirth still completes.
						long score = Convert.ToInt64(double.Parse(responseRebirth.totalAcquireMagi));
						if (score != 0L)
						{
							Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER_1", delegate(bool success)
							{
							});
						}
					}
					catch (Exception)
					{
					}
					// Every character returns to level 1 with no kills, and the slots are saved
					// before the animation starts.
					for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
					{
						UserDataAccessor.currentUser.characterList[i].levelValue = 1;
						UserDataAccessor.currentUser.characterList[i].killCountValue = 0;
					}
					Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
					MonoSingleton<BattleManager>.Instance._battleUI.RemoveGoldBox();
					this.nodeAnimation.SetActive(true);
					// Played once on track 0, the animation ends in the Complete event, which runs
					// AnimationEndCallback to finish the rebirth.
					this.anim.state.SetAnimation(0, "animation", false);
					MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Rebirth);
					MonoSingleton<BattleManager>.Instance._battleUI.CheckAchievement();
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			});
		}
		catch (Exception ex)
		{
			// Exceptions raised while setting up or sending the request are reported as a
			// RebirthException event.
			MonoSingleton<PlayfabManager>.Instance.SendEvent("RebirthException", ex.Message + ":" + ex.StackTrace);
		}
	}

	/// <summary>
	/// Same flow as OnBtnRebirth with useCash set to 1, after a local check that cashValue reaches
	/// RebirthPrice. The rebirth flag is set before that check and cleared when cash falls short,
	/// so a failed check does not block later taps.
	/// </summary>
	public void OnBtnRebirthCash()
	{
		if (this.rebirth)
		{
			return;
		}
		this.rebirth = true;
		int rebirthPrice = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RebirthPrice"));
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
				ResponseRebirth responseRebirth = JsonUtility.FromJson<ResponseRebirth>(response.ScriptData.JSON);
				UserDataAccessor.currentUser.feather = 0.0;
				UserDataAccessor.currentUser.gold = 0.0;
				UserDataAccessor.currentUser.currentStageValue = 1;
				UserDataAccessor.currentUser.currentWave = 1;
				// Cash after the charge comes from the server reply; the client never subtracts
				// RebirthPrice itself.
				UserDataAccessor.currentUser.cashValue = responseRebirth.cash;
				UserDataAccessor.currentUser.magi = double.Parse(responseRebirth.magi);
				UserDataAccessor.currentUser.featherPassiveLevel = responseRebirth.featherPassiveLevel;
				UserDataAccessor.currentUser.featherPassiveLevelExp = responseRebirth.featherPassiveLeveExp;
				UserDataAccessor.currentUser.totalAcquireMagi = double.Parse(responseRebirth.totalAcquireMagi);
				magiValue = (double)UserDataAccessor.currentUser.magi - magiValue;
				MonoSingleton<BattleManager>.Instance._battleUI.playModeUI.acquireMagi = magiValue;
				try
				{
					long score = Convert.ToInt64(double.Parse(responseRebirth.totalAcquireMagi));
					if (score != 0L)
					{
						Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER_2", delegate(bool success)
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
				this.anim.state.SetAnimation(0, "animation", false);
				MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Rebirth);
				MonoSingleton<BattleManager>.Instance._battleUI.CheckAchievement();
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			}
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
		});
	}

	/// <summary>
	/// Closing is refused past stage 500. If the auto-rebirth subpanel is open, the first close
	/// returns to the artifact view instead of hiding the panel.
	/// </summary>
	public void OnBtnClose()
	{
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
		// Hiding the panel brings back the battle UI's rebirth button that Initialize hid.
		this.btnRebirth.gameObject.SetActive(true);
		MonoSingleton<BattleManager>.Instance._battleUI.btnRebirth.gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs on the skeleton's Complete event after the rebirth animation. It clears gold and
	/// feather, saves slots, reinitializes the battle and waits for a play mode before closing the
	/// panel. Clearing rebirth last keeps both rebirth buttons blocked until all of that has run.
	/// </summary>
	public void AnimationEndCallback(TrackEntry entry)
	{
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

	/// <summary>
	/// Swaps the artifact view for the auto-rebirth subpanel and initializes it; OnBtnClose
	/// reverses the swap.
	/// </summary>
	public void OnBtnAutoRebirth()
	{
		this.nodeArtifact.gameObject.SetActive(false);
		this.autoRebirthUI.gameObject.SetActive(true);
		this.autoRebirthUI.Initialize();
	}

	/// <summary>
	/// Polls each frame until InitCoroutine has set init, so the Complete handler is attached, then
	/// enables the node, waits one frame and plays the animation.
	/// </summary>
	private IEnumerator AnimationStartCoroutine()
	{
		while (!this.init)
		{
			Debug.Log("Init : " + this.init);
			yield return null;
		}
		this.nodeAnimation.SetActive(true);
		yield return null;
		Debug.Log("Init : " + this.init);
		this.anim.state.SetAnimation(0, "animation", false);
		yield break;
	}

	public Text textUpgradeLv;

	public Text textUpgradeMagi;

	public Text textUpgradeLv10;

	public Text textUpgradeMagi10;

	public Text textFeatherCount;

	/// <summary>
	/// Shown only during the three-second window after an upgrade.
	/// </summary>
	public Button btnUpgrade10;

	public Text textUpgrade;

	public Text textUpgrade10;

	public Text textRebirth;

	public Text textRebirth10;

	public Text textPassive;

	public Text textRelic;

	public Text textPurity;

	public Text textPassiveMagi;

	public Text textRelicMagi;

	public Text textPurityMagi;

	public Text textGainMagi;

	public Text textRebirthCash;

	public Text textExplain;

	public Text textExplain2;

	public Text textAutoRebirth;

	public Button btnRebirth;

	/// <summary>
	/// Enabled and disabled together with btnRebirth by the stage check in Initialize.
	/// </summary>
	public Button btnRebirth2x;

	/// <summary>
	/// Its Complete event drives AnimationEndCallback.
	/// </summary>
	public SkeletonAnimation anim;

	public GameObject nodeAnimation;

	public GameObject nodeArtifact;

	public AutoRebirthUI autoRebirthUI;

	/// <summary>
	/// Set once InitCoroutine has attached the Complete handler.
	/// </summary>
	private bool init;

	/// <summary>
	/// True from a rebirth tap until AnimationEndCallback runs or the server returns an error;
	/// blocks both rebirth buttons.
	/// </summary>
	private bool rebirth;

	private bool request;

	/// <summary>
	/// 3 while HideUpgrade10 counts down and 0 otherwise; Initialize reads it to decide whether to
	/// hide btnUpgrade10.
	/// </summary>
	private float upgradeHideTime;
}
