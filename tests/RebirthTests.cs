/*
 * Tests rebirth from the battle's rebirth button: feathers become magi, the run restarts and a
 * play mode is drawn or chosen. It also covers the stage lock, the ruby price, server errors, a
 * rebirth the server calls for, wing upgrades bought with magi, auto-rebirth at a set stage, and
 * the VIP mode choice with its attack bonus. SignIn puts a player at stage 30 with 80 feathers
 * into the battle after any change. Reborn and NextWave build the server's JSON replies.
 */
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Rebirth, wings, auto-rebirth and play modes, from the battle scene's rebirth button.</summary>
public class RebirthTests
{
	/// <summary>
	/// The reply sets cash and magi, with totalAcquireMagi equal to magi.
	/// </summary>
	static string Reborn(int cash, int magi) => "{\"cash\":" + cash + ",\"magi\":\"" + magi + "\",\"totalAcquireMagi\":\"" + magi + "\",\"featherPassiveLevel\":0,\"featherPassiveLeveExp\":80}";
	/// <summary>
	/// rebirth true in a wave reply is the server calling for a rebirth. The mode fields give play
	/// mode level 3 and 7 stages into it.
	/// </summary>
	static string NextWave(int stage, int wave, bool rebirth = false) => "{\"currentStage\":" + stage + ",\"currentWave\":" + wave + ",\"maxStage\":" + stage
		+ ",\"gainGold\":\"10\",\"acquireMagi\":\"0\",\"modeLevel\":3,\"modeStage\":7,\"rebirth\":" + (rebirth ? "true" : "false") + "}";

	/// <summary>A player at stage 30 with 80 feathers, changed as given, in the battle.</summary>
	static BattleManager SignIn(Action<UserData> change = null)
	{
		Program.Boot();
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u =>
		{
			// Stage 30 is exactly the rebirth stage, so rebirth is allowed unless a change lowers
			// it.
			u.nickName = "P"; u.tutorialIndex = int.MaxValue; u.currentStageValue = 30; u.maxStageValue = 30; u.feather = 80;
			change?.Invoke(u);
			u.PrepareSave();
		}));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		return Play.Find<BattleManager>();
	}

	[Fact]
	public void RebirthTurnsFeathersIntoMagiStartsOverAndGivesAPlayMode()
	{
		var battle = SignIn(u => { u.magi = 50; u.characterList[0].levelValue = 12; });
		Tap("BattleUI.OnBtnRebirth");
		var ui = battle._battleUI.rebirthUI;
		// The feather cap is 100 at wing level 1.
		Assert.Equal("80 / 100", ui.textFeatherCount.text);
		Assert.Equal("8", ui.textGainMagi.text); // 80 feathers at StartPurity 10%

		GSStandIn.SetReply("rebirth", Reborn(300, 58));
		Tap("RebirthUI.OnBtnRebirth");
		Assert.Equal(0L, Play.Sent("rebirth").Single().Attributes["useCash"]);
		// Rebirth zeroes gold and feathers, returns to stage 1 wave 1, and sets magi to the
		// reply's 58 (50 + 8).
		Assert.Equal((0d, 0d, 1, 1, 58d), ((double)Play.User.gold, (double)Play.User.feather, (int)Play.User.currentStageValue, Play.User.currentWave, (double)Play.User.magi));
		Assert.All(Play.User.characterList, c => Assert.Equal(1, (int)c.levelValue));
		Assert.True(ui.nodeAnimation.activeSelf);
		Assert.Empty(Play.Sent("mode_select"));

		// The animation's end restarts the battle and draws a mode for a player without VIP.
		Assert.True(Engine.RunUntil(() => battle._battleUI.playModeUI.nodeInfo.activeInHierarchy, 120));
		Assert.False(ui.gameObject.activeSelf);
		Assert.Equal(BattleState.WaitSelectPlayMode, battle.state);
		// Without VIP the drawn mode is sent at once, and the local modeIndex matches the one
		// sent.
		Assert.Equal(Play.User.modeIndex, Convert.ToInt32(Play.Sent("mode_select").Single().Attributes["modeIndex"]));
		Assert.Equal("8", battle._battleUI.playModeUI.textInfoAcquireMagi.text);
		Tap("PlayModeUI.OnBtnInfoConfirm");
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
		Assert.Equal(1, (int)Play.User.currentStageValue);
		Assert.True(battle._battleUI.btnRebirth.gameObject.activeSelf); // the battle's rebirth button is back
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RebirthLocksRubyPriceServerErrorAndTheServersCall()
	{
		// Stage 29 is below 30, so both rebirth buttons are disabled.
		var battle = SignIn(u => u.currentStageValue = 29);
		Tap("BattleUI.OnBtnRebirth");
		Assert.False(battle._battleUI.rebirthUI.btnRebirth.interactable || battle._battleUI.rebirthUI.btnRebirth2x.interactable); // RebirthStage is 30

		battle = SignIn(u => u.cashValue = 99);
		Tap("BattleUI.OnBtnRebirth");
		// The ruby rebirth costs 100, so 99 gives a toast and sends nothing.
		Tap("RebirthUI.OnBtnRebirthCash");
		Assert.Equal(Text("Ares_89"), Toast);
		Assert.Empty(Play.Sent("rebirth"));
		Play.User.cashValue = 100;
		GSStandIn.SetReply("rebirth", Reborn(0, 16));
		Tap("RebirthUI.OnBtnRebirthCash");
		Assert.Equal(1L, Play.Sent("rebirth").Single().Attributes["useCash"]);
		// Paying 100 rubies leaves 0, and the reply's 16 magi replaces 0.
		Assert.Equal((0, 16d), ((int)Play.User.cashValue, (double)Play.User.magi));

		battle = SignIn(u => u.cashValue = 100);
		GSStandIn.SetError("rebirth", "{\"error\":\"2\"}"); // CODE_NOT_ENOUGH_CASH
		Tap("BattleUI.OnBtnRebirth");
		Tap("RebirthUI.OnBtnRebirth");
		Assert.Equal(Text("Ares_89"), Toast);
		Assert.Equal(30, (int)Play.User.currentStageValue);
		// An error reply leaves stage 30 and returns the state to Battle, so the rebirth buttons
		// answer again.
		Assert.Equal(BattleState.Battle, battle.state); // the error gives back the battle and the buttons
		Tap("RebirthUI.OnBtnRebirthCash");
		// The error is still set, so the ruby attempt is sent and fails in the same way.
		Assert.Equal((2, BattleState.Battle), (Play.Sent("rebirth").Count, battle.state));
		GSStandIn.SetReply("rebirth", Reborn(300, 8));
		Tap("RebirthUI.OnBtnRebirth");
		// Once a reply replaces the error, the third rebirth goes through and the stage is 1.
		Assert.Equal((3, 1), (Play.Sent("rebirth").Count, (int)Play.User.currentStageValue));

		// The server calls for a rebirth: the screen opens by itself, and past stage 500 it stays open.
		battle = SignIn(u => u.currentStageValue = 1);
		// The reply reaches stage 501 with the rebirth flag set, so the rebirth screen opens
		// without a tap.
		GSStandIn.SetReply("next_wave", NextWave(501, 2, true));
		Assert.True(Engine.RunUntil(() => battle._battleUI.rebirthUI.gameObject.activeSelf, 3000));
		Assert.Equal(Text("Ares_214"), Toast);
		// The battle waits in Wait while the called-for rebirth is pending.
		Assert.Equal(BattleState.Wait, battle.state);
		Tap("RebirthUI.OnBtnClose");
		Tap("BattleUI.OnBtnPlayMode");
		// After closing, the play-mode button opens the rebirth screen again instead of the play
		// modes.
		Assert.True(battle._battleUI.rebirthUI.gameObject.activeSelf);
		Assert.False(battle._battleUI.playModeUI.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WingsRiseForMagiAndRaiseTheFeatherCap()
	{
		var battle = SignIn(u => u.magi = 2000);
		Tap("BattleUI.OnBtnRebirth");
		var ui = battle._battleUI.rebirthUI;
		Assert.Equal(("100", "1.9K"), (ui.textUpgradeMagi.text, ui.textUpgradeMagi10.text)); // 100 + 20 a level; ten levels 100..280

		Tap("RebirthUI.OnBtnFeatherUpgrade");
		// The first wing level costs 100: 2000 - 100 = 1900.
		Assert.Equal((2, 1900d), (Play.User.wingLevel, (double)Play.User.magi));
		// At wing level 2 the feather cap is 150.
		Assert.Equal(("Lv2", "120", "80 / 150"), (ui.textUpgradeLv.text, ui.textUpgradeMagi.text, ui.textFeatherCount.text));
		Tap("RebirthUI.OnBtnFeatherUpgrade10"); // 120..300 is 2,100
		// Ten levels now cost 2100, more than the 1900 held, so nothing is sent.
		Assert.Equal(Text("Ares_88"), Toast);
		Play.User.magi = 2100;
		Tap("RebirthUI.OnBtnFeatherUpgrade10");
		// With 2100 magi, ten levels reach level 12 and spend everything.
		Assert.Equal((12, 0d), (Play.User.wingLevel, (double)Play.User.magi));
		// The count attribute records 1 for the single upgrade and 10 for the ten-level one.
		Assert.Equal(new object[] { 1L, 10L }, Play.Sent("feather_upgrade").Select(r => r.Attributes["count"]));

		battle._battleUI.toast.textString.text = "";
		GSStandIn.SetError("feather_upgrade", "{\"error\":\"24\"}"); // CODE_NOT_ENOUGHT_MAGI
		Play.User.magi = 320;
		// Level 12 costs 100 + 20 × 11 = 320, so the request is sent and the server's error shows
		// the magi toast.
		Tap("RebirthUI.OnBtnFeatherUpgrade");
		Assert.Equal(Text("Ares_88"), Toast);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AutoRebirthAtTheChosenStagePicksTheChosenMode()
	{
		var battle = SignIn(u => u.currentStageValue = 1);
		Tap("BattleUI.OnBtnRebirth");
		Tap("RebirthUI.OnBtnAutoRebirth");
		var auto = battle._battleUI.rebirthUI.autoRebirthUI;
		// The three digit fields are read from hundreds down to ones and joined into the stage.
		string Stage() => auto.textNum[2].text + auto.textNum[1].text + auto.textNum[0].text;
		auto.toggleEnable.isOn = true;
		Tap("AutoRebirthUI.OnToggle");
		Assert.Equal(Text("Ares_191"), Toast); // VIP only
		// Without VIP the toggle is turned back off and the setting stays disabled.
		Assert.False(auto.toggleEnable.isOn || Play.User.autoRebirthInfo.enable);

		Play.User.vip = true;
		Assert.Equal("010", Stage());
		Tap("AutoRebirthUI.OnBtnDown 1"); // 000, raised to RebirthStage
		Assert.Equal("030", Stage());
		Tap("AutoRebirthUI.OnBtnDown 2"); // 930, capped
		Tap("AutoRebirthUI.OnBtnUp 0"); // 501, capped
		Assert.Equal("500", Stage());
		Tap("AutoRebirthUI.OnBtnSelectSkill 3");
		Assert.True(auto.nodeEnable[2].gameObject.activeSelf);
		auto.toggleEnable.isOn = true;
		Tap("AutoRebirthUI.OnToggle");
		Tap("RebirthUI.OnBtnClose");
		// Closing the screen sends the auto-rebirth setting once, as JSON, and starts no rebirth.
		Assert.Equal("{\"enable\":true,\"selectedIndex\":3,\"rebirthStage\":500}", Play.Sent("save_auto_rebirth").Single().Attributes["info"]);
		Assert.Empty(Play.Sent("rebirth"));

		// The server's next wave reaches stage 500.
		GSStandIn.SetReply("next_wave", NextWave(500, 2));
		GSStandIn.SetReply("rebirth", Reborn(300, 8));
		// When a wave reaches stage 500 a rebirth is sent without a tap. The mode selection
		// follows.
		Assert.True(Engine.RunUntil(() => Play.Sent("rebirth").Count == 1, 600));
		Assert.True(Engine.RunUntil(() => Play.Sent("mode_select").Count == 1, 600));
		Program.SetServerReplies();
		// The sent modeIndex is the chosen skill 3, not a random draw.
		Assert.Equal(3L, Play.Sent("mode_select").Single().Attributes["modeIndex"]);
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
		Assert.Equal((1, 3), ((int)Play.User.currentStageValue, Play.User.modeIndex));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void VipPicksAPlayModeWhoseBonusGrowsWithItsLevel()
	{
		var battle = SignIn(u => { u.vip = true; u.modeIndex = 2; u.currentStageValue = 1; u.characterList[0].soulLevelValue = 1001; });
		GSStandIn.SetReply("next_wave", NextWave(30, 2)); // play mode Lv3, 7 stages into it
		// One next_wave reply at stage 30 with mode level 3 is applied before attack is read.
		Assert.True(Engine.RunUntil(() => Play.Sent("next_wave").Count == 1, 3000));
		Engine.RunFrames(3);
		double attack = DataCalculator.Character.GetAttack(1);
		Tap("BattleUI.OnBtnPlayMode");
		var ui = battle._battleUI.playModeUI;
		Assert.Equal("7/30", ui.gage.gageValue.text);
		Assert.Equal("Attack 14%", ui.textSkill[0].text); // Mod_Skill 1: 10 + 2 a level
		Assert.True(ui.nodeEnable[1].gameObject.activeSelf);
		Tap("PlayModeUI.OnBtnClose");

		GSStandIn.SetReply("rebirth", Reborn(300, 8));
		Tap("BattleUI.OnBtnRebirth");
		Tap("RebirthUI.OnBtnRebirth");
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.WaitSelectPlayMode, 120));
		// A VIP must pick a mode: the back button is disabled and nothing is sent until a pick.
		Assert.False(ui.btnBack.interactable);
		Assert.Empty(Play.Sent("mode_select"));

		GSStandIn.SetError("mode_select", "{\"error\":\"16\"}"); // CODE_NOT_VIP
		Tap("PlayModeUI.OnBtnSelectSkill 1");
		Assert.Equal(Text("Ares_191"), Toast);
		// A refused pick keeps the state WaitSelectPlayMode so the player can pick again.
		Assert.Equal(BattleState.WaitSelectPlayMode, battle.state);
		GSStandIn.SetReply("mode_select", "{\"modeIndex\":1}");
		Tap("PlayModeUI.OnBtnSelectSkill 1");
		Assert.Equal(2, Play.Sent("mode_select").Count);
		// The accepted reply's modeIndex 1 becomes the user's mode and closes the mode screen.
		Assert.Equal(1, Play.User.modeIndex);
		Assert.False(ui.gameObject.activeSelf);
		Assert.InRange(DataCalculator.Character.GetAttack(1) - attack, 168, 169); // 14% of hero 1's base, 6 + 1.2 × 1000 soul levels
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
		Assert.Empty(Engine.Exceptions);
	}
}
