/*
 * Plays the battle from a fresh start through the UI handlers and checks the battle manager's
 * data, the UI nodes and the requests sent. The helpers follow one pattern. Hold freezes the
 * squad's own attacks, so only the tap, skill or monster under test changes HP. Kill ends a wave
 * and waits for the next monster, and Cast makes a skill ready on the first squad slot and fires
 * it. Tests edit the loaded monster and skill tables in place to force rare outcomes, and the
 * frames or seconds run between steps set what each assertion can see.
 */
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The fight as a player plays it, from the start.</summary>
public class FightTests
{
	static DataManager Data => MonoSingleton<DataManager>.Instance;
	static string Toast(BattleManager b) => b._battleUI.toast.textString.text;
	/// <summary>
	/// Maps a squad position to that hero's record through the squad's character id.
	/// </summary>
	static CharacterInfo Slot(int i) => Play.User.GetCharacterInfo(Play.User.squad[i]);

	// The squad holds its attacks: what changes comes from the taps, skills or monster under test.
	static BattleManager Hold(BattleManager b)
	{
		// A timer of 999 keeps every hero from attacking within the short runs here; a test that
		// needs fresh timers after a cast calls Hold again.
		foreach (var c in b.characterList) c.Data.attackTimer = 999;
		return b;
	}

	static void Tap()
	{
		// A tap needs its down event first; the first fight test shows OnBtnTap alone deals no
		// damage.
		Program.Execute("BattleUI.OnBtnTapDown");
		Program.Execute("BattleUI.OnBtnTap");
	}

	// The monster falls; the next stands once next_wave is answered.
	static void Kill(BattleManager b)
	{
		// Two frames let the death register, then up to 3000 frames are allowed for the next_wave
		// reply and the new monster.
		b.enemyData.currentHP = 0;
		Engine.RunFrames(2);
		Assert.True(Engine.RunUntil(() => b.state == BattleState.Battle, 3000));
	}

	static void Cast(BattleManager b, int skill)
	{
		// Cooldown cleared and SP filled, so the cast is never refused; 0.6 s covers the pause
		// before the skill lands.
		Slot(0).activeSkill = skill;
		Slot(0).activeSkillTime = 0;
		b.playerData.sp = 100;
		Program.Execute("CharacterPortrait.OnBtnActiveSkill");
		Engine.RunSeconds(0.6f);
	}

	// The monster loses HP three times with no tap from the player.
	static bool TapsAlone(BattleManager b)
	{
		// hp is refreshed every frame, so each frame with a drop counts once; three drops within
		// 600 frames pass.
		int hits = 0;
		double hp = b.enemyData.currentHP;
		return Engine.RunUntil(() => { if (b.enemyData.currentHP < hp) hits++; hp = b.enemyData.currentHP; return hits >= 3; }, 600);
	}

	[Fact]
	public void TapsHitForTapDamageAndThirtyTapsOrTheAutoBuffTapAlone()
	{
		var b = Hold(Play.Start());
		var md = Data.GetMonsterData(b.enemy.DBNum);
		double hp = b.enemyData.currentHP;
		// OnBtnTap without a preceding OnBtnTapDown must leave HP unchanged.
		Program.Execute("BattleUI.OnBtnTap");
		Assert.Equal(hp, b.enemyData.currentHP);
		Tap();
		// Damage is tap minus the mean of the monster's AC and MR: tap 50 with AC 10 and MR 20
		// takes 50 − 15 = 35 HP.
		Assert.Equal(hp - (b.playerData.tap - (md.ac + md.mr) / 2.0), b.enemyData.currentHP);
		Assert.Equal(TextSupport.ToFormatString(hp - b.enemyData.currentHP), b._battleUI._nodeTap.GetComponentInChildren<DamageModel>()._textDamage.text);

		// Up to 60 taps until the auto-tap timer starts; each waits for Battle because a tap can
		// kill the monster and start a wave change.
		for (int i = 0; i < 60 && b.playerData.autoTapTimer <= 0; i++)
		{
			Assert.True(Engine.RunUntil(() => b.state == BattleState.Battle, 600));
			Tap();
		}
		// Starting the auto tap resets the tap counter to 0.
		Assert.Equal(0, b.playerData.tapCount);
		Assert.True(TapsAlone(b));

		Assert.True(Engine.RunUntil(() => b.playerData.autoTapTimer <= 0, 3000));
		// An auto buff starting now with a total of 600 makes taps land on their own again after
		// the first auto tap has run out.
		Play.User.autoBufStartTimeValue = DateTime.Now.Ticks;
		Play.User.autoBuftotalTimeValue = 600;
		Assert.True(TapsAlone(b));
		Assert.Equal(0, b.playerData.tapCount);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SkillSpendsSpPausesTheMonsterThenHitsStunsAndCoolsDown()
	{
		var b = Hold(Play.Start());
		var skill = Data.GetSkillData(Slot(0).activeSkill);
		float sp = b.playerData.sp;
		double hp = b.enemyData.currentHP;
		Program.Execute("CharacterPortrait.OnPointerDown");
		Program.Execute("CharacterPortrait.OnPointerUp");
		// The SP cost is taken on release, before any frame runs.
		Assert.Equal(sp - skill.sp, b.playerData.sp);
		Assert.Equal(skill.name, Play.Find<SkillDescriptionUI>().textSkillName.text);
		// The monster's attack timer stays frozen for 20 frames while the skill plays.
		float timer = b.enemy.Data.attackTimer;
		Engine.RunFrames(20);
		Assert.Equal(timer, b.enemy.Data.attackTimer);

		Engine.RunSeconds(0.5f);
		// The cooldown has just started, so it lies within a second of the skill's full coolTime.
		Assert.InRange(Slot(0).activeSkillTime, skill.coolTime - 1, skill.coolTime);
		Assert.True(b.enemyData.IsStun() && b.enemyData.currentHP < hp);
		// Skill animations are indexed from 0 while skill ids start at 1.
		Assert.True(b._battleUI.animSkill[skill.skillID - 1].gameObject.activeSelf);

		// Cooling down: the tap does nothing. Short of SP: a toast, nothing spent.
		sp = b.playerData.sp;
		Program.Execute("CharacterPortrait.OnPointerDown");
		Program.Execute("CharacterPortrait.OnPointerUp");
		// SP may have refilled since, so the test only requires that the full cost was not taken
		// again.
		Assert.True(b.playerData.sp > sp - skill.sp);
		b.playerData.sp = 0;
		Program.Execute("CharacterPortrait[1].OnBtnActiveSkill");
		// The toast shows the SP cost of slot 1's skill, the slot that was tapped.
		Assert.Equal("SP " + Data.GetSkillData(Slot(1).activeSkill).sp + Text("Ares_86"), Toast(b));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TimedSkillsShowTheirBuffIconsAndInstantOnesHeal()
	{
		var b = Hold(Play.Start());
		Cast(b, 22);
		// Skill 22 shows buff icon 8 in the summary bar, and the next_wave request after the kill
		// carries goldRate 50.
		Assert.True(b._battleUI._summaryUI.bufList.Single(i => i.skillID == 8).image.gameObject.activeSelf);
		Kill(b);
		Assert.Equal(50L, Play.Sent("next_wave").Last().Attributes["goldRate"]);

		Cast(b, 25);
		Assert.True(b._battleUI._monsterUI.bufList.Single(i => i.skillID == 9).image.gameObject.activeSelf);
		// Tapping the monster's second buff icon shows the skill's name and its remaining time,
		// formatted with 9.
		Program.Execute("MonsterUI.OnBtnBuff 2");
		Assert.Equal(Data.GetSkillData(25).name, b._battleUI._monsterUI.textBuffName.text);
		Assert.Equal(string.Format(Text("Ares_159"), 9), b._battleUI._monsterUI.textRemainTime.text);

		// HP is set low first so the heal shows as an increase.
		b.playerData.currentHP = 100;
		Cast(b, 16);
		Assert.True(b.playerData.currentHP > 100);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AutoCastIsLimitedToAutoSkillNumAndCastsWhenReady()
	{
		var b = Hold(Play.Start());
		// The first auto slot is sent as character_auto with that hero's id and marks the
		// portrait; the second is refused with a toast and no request until the user is VIP.
		Program.Execute("CharacterPortrait[0].OnBtnAuto");
		Engine.RunFrames(2);
		Assert.Equal((long)Play.User.squad[0], Play.Sent("character_auto").Single().Attributes["characterID"]);
		Assert.True(Play.Find<CharacterPortrait>(0).textAuto.gameObject.activeSelf);

		Program.Execute("CharacterPortrait[1].OnBtnAuto");
		Assert.Equal(Text("Ares_107"), Toast(b));
		Assert.Single(Play.Sent("character_auto"));
		Play.User.vip = true;
		Program.Execute("CharacterPortrait[1].OnBtnAuto");
		Engine.RunFrames(2);
		Assert.True(Play.User.squadAuto[1]);

		// With SP full, one second is enough for the auto slot to cast, which starts its cooldown.
		b.playerData.sp = 100;
		Engine.RunSeconds(1);
		Assert.True(Slot(0).activeSkillTime > 0);

		// Error 16 from the server shows its own toast.
		GSStandIn.SetError("character_auto", "{\"error\":\"16\"}");
		Program.Execute("CharacterPortrait[2].OnBtnAuto");
		Engine.RunFrames(2);
		Assert.Equal(Text("Ares_191"), Toast(b));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MonstersHitTheSquadAndCastTheirSkills()
	{
		var b = Hold(Play.Start());
		var md = Data.GetMonsterData(b.enemy.DBNum);
		// skillChance 100 and the same skill in all three slots make both the cast and its choice
		// certain.
		md.skillChance = 100;
		md.activeSkill = new[] { 30, 30, 30 };
		Assert.True(Engine.RunUntil(() => b.enemyData.buffList.Count > 0, 600));
		Assert.True(b._battleUI._monsterUI.bufList.Single(i => i.skillID == 12).image.gameObject.activeSelf);

		md.activeSkill = new[] { 29, 29, 29 };
		Assert.True(Engine.RunUntil(() => b.playerData.IsStun(), 600));
		Engine.RunFrames(2);
		Assert.True(b._battleUI.nodeStun.activeSelf);

		// Empty slots cast nothing: the monster only hits.
		md.activeSkill = new[] { -1, -1, -1 };
		// The stun from skill 29 must wear off before a plain hit can be seen.
		Assert.True(Engine.RunUntil(() => !b.playerData.IsStun(), 600));
		double hp = b.playerData.currentHP;
		Assert.True(Engine.RunUntil(() => b.playerData.currentHP < hp, 300));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void IceOnTheSquadHalvesEachHerosAttackTimeOnceAndMeltsInItsDuration()
	{
		var b = Hold(Play.Start());
		var md = Data.GetMonsterData(b.enemy.DBNum);
		md.skillChance = 100;
		md.activeSkill = new[] { 7, 7, 7 };
		Assert.True(Engine.RunUntil(() => b.playerData.IsIce(), 600));
		md.activeSkill = new[] { -1, -1, -1 };
		Engine.RunSeconds(0.6f); // the cast's pause
		// Holding again resets the timers after the cast, so the next second measures only the
		// iced rate.
		Hold(b);
		Engine.RunSeconds(1);
		// Under ice a second takes only 0.5 off each timer, within 0.02; characters with ID 0 are
		// left out.
		Assert.All(b.characterList.Where(c => c.ID != 0), c => Assert.Equal(999 - 0.5f, c.Data.attackTimer, 0.02f));
		// The limit is 60 frames per second of the CC's duration, so the ice must melt within that
		// duration.
		Assert.True(Engine.RunUntil(() => !b.playerData.IsIce(), (int)(60 * Data.GetCCData(2).duration)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnHpDebuffCutsTheMonstersHpLessItsHpResistance()
	{
		var b = Hold(Play.Start());
		Data.GetMonsterData(b.enemy.DBNum).passiveSkill = new[] { 9, -1, -1 }; // HPRes 20
		var sd = Data.GetSkillData(25);
		// Skill 25's stat is switched to Hp so its debuff cuts HP.
		sd.skillStat = ESkillStat.Hp;
		double hp = b.enemyData.currentHP;
		Cast(b, 25);
		// The cut is orgMaxHP times the integer part of (value − resistance), over 100: value 30
		// and resistance 20 on 1000 HP remove 100.
		Assert.Equal(hp - b.enemyData.orgMaxHP * (int)(sd.value - Data.GetPassiveData(9).value) / 100, b.enemyData.currentHP, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LastWaveHasTheHalfBossTenthStageTheFieldBossAndNewStageDrops()
	{
		var b = Hold(Play.Start());
		// One wave short of the field's count, so the kill brings on the last wave's monster.
		Play.User.currentWave = Data.GetFieldData(1).waveCount - 1;
		Kill(b);
		Assert.True(b.enemyData.isHalfBoss);
		// The half boss's max HP is the table HP times the HalfBossHpMult script value.
		Assert.Equal(Data.GetMonsterData(b.enemy.DBNum).hp * float.Parse(Data.GetGameScriptData("HalfBossHpMult")), b.enemyData.maxHP);

		Play.User.currentStageValue = 10;
		Play.User.maxStageValue = 20;
		// Stage 10 at wave 4: the kill brings the boss of stage 10's field.
		Play.User.currentWave = 4;
		Kill(b);
		Assert.Equal((int)Data.GetFieldData(DataCalculator.Common.GetFieldNum(10)).bossDBNum, b.enemy.DBNum);
		Assert.True(b.enemyData.isBoss);

		// The reply moves to stage 11 and drops two of item 1 and one of num 3, which the asserts
		// below show credited as a normal ticket.
		GSStandIn.SetReply("next_wave", "{\"currentStage\":11,\"currentWave\":1,\"maxStage\":20,\"gainGold\":\"500\",\"acquireMagi\":\"30\",\"modeLevel\":1,\"dropList\":[{\"num\":1,\"count\":2},{\"num\":3,\"count\":1}]}");
		double gold = Play.User.gold;
		int stones = Play.User.GetItem(1)?.count ?? 0, tickets = (int)Play.User.normalTicketValue;
		b.enemyData.currentHP = 0;
		// After 30 frames the screen change, the new stage label and the drop list are showing.
		Engine.RunFrames(30);
		Assert.True(b._battleUI.screenChangeUI.gameObject.activeSelf);
		Assert.EndsWith(" 11", b._battleUI._stageInfoUI.textStage.text);
		Assert.Contains(Engine.FindAll(typeof(DropInfoModel)).Cast<DropInfoModel>(), m => m.textName.text == Data.GetItemData(1).name + " x2");

		// After 6 seconds the stage scene shows 11 and gold, feather, stones and tickets are
		// credited; acquireMagi lands in feather.
		Engine.RunSeconds(6);
		Assert.Equal("11", b._battleUI.stageSceneUI.textStage.text);
		Assert.Equal(gold + 500, (double)Play.User.gold);
		Assert.Equal(30, (double)Play.User.feather);
		Assert.Equal(stones + 2, Play.User.GetItem(1).count);
		Assert.Equal(tickets + 1, (int)Play.User.normalTicketValue);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DeathSendsDeadAndTheReplyRestartsTheStageBehindTheDeathScreen()
	{
		var b = Play.Start();
		// Dying at wave 3 sends dead once; within three frames the wave is back to 1, HP is full
		// and the death animation plays.
		Play.User.currentWave = 3;
		b.playerData.currentHP = 0;
		Engine.RunFrames(3);
		Assert.Single(Play.Sent("dead"));
		Assert.Equal(1, Play.User.currentWave);
		Assert.Equal(b.playerData.maxHP, b.playerData.currentHP);
		Assert.True(b._battleUI.screenChangeUI.deathAnimation.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => b.state == BattleState.Battle, 600));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GiveUpOrDeathEndsASpecialModeWithoutARequest()
	{
		var b = Play.Start();
		b.StartForgottenDungeon(1);
		Assert.True(Engine.RunUntil(() => b.state == BattleState.BattleForgottenDungeon, 600));
		b.playerData.currentHP = 0;
		Engine.RunFrames(2);
		// Dying in the dungeon ends the mode at once and sends no dead request.
		Assert.False(b.IsForgottenDungeon());
		Assert.True(b._battleUI.screenChangeUI.deathAnimation.gameObject.activeSelf);

		b.StartForgottenDungeon(1);
		Assert.True(Engine.RunUntil(() => b.state == BattleState.BattleForgottenDungeon && b._battleUI.nodeGiveUpBtn.activeSelf, 600));
		Program.Execute("BattleUI.OnBtnGiveUp");
		Assert.False(b.IsForgottenDungeon());
		// After giving up, 4.8 s bring the state to WaitEnemy, and the normal battle then resumes
		// with the rebirth button.
		Engine.RunSeconds(4.8f);
		Assert.Equal(BattleState.WaitEnemy, b.state);
		Assert.True(Engine.RunUntil(() => b.state == BattleState.Battle && b._battleUI.nodeRebirthBtn.activeSelf, 60));
		Assert.Empty(Play.Sent("dead"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TopBarAndMonsterPanelShowTheirValuesAndTheExplanations()
	{
		var b = Hold(Play.Start());
		Engine.RunFrames(1);
		var s = b._battleUI._summaryUI;
		Assert.Equal(TextSupport.ToFormatString(Play.User.gold), s.textGold.text);
		Assert.Equal(TextSupport.ToFormatString(b.playerData.ac), s.textAC.text);
		// Large amounts keep their hundredths, truncated.
		foreach (var (gold, shown) in new[] { (1140, "1.14K"), (2300, "2.3K"), (999999, "999.99K") })
		{
			Play.User.gold = gold;
			Engine.RunFrames(1);
			Assert.Equal(shown, s.textGold.text);
		}
		// Each explain handler opens the toast node with its own text key.
		foreach (var (handler, key) in new[] { ("Tap", "Ares_125"), ("AC", "Ares_128"), ("MR", "Ares_129") })
		{
			Program.Execute("SummaryUI.OnBtnExplain" + handler);
			Assert.True(s.nodeToast.activeSelf && s.textExplain.text == Text(key));
		}
		var md = Data.GetMonsterData(b.enemy.DBNum);
		Assert.Equal("Lv." + md.level + "\n" + md.name, b._battleUI._monsterUI.textMonsterName.text);
		Assert.Equal("HP " + TextSupport.ToCommaString(b.enemyData.currentHP), b._battleUI._monsterUI.hpGage.gageValue.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GoldBoxesMissedWhileAwayComeAtStartAndATapCreditsTheBox()
	{
		Play.Start();
		// A fresh start shows GoldBoxMax boxes.
		Assert.Equal(int.Parse(Data.GetGameScriptData("GoldBoxMax")), Engine.FindAll(typeof(GoldBoxModel)).Count);

		Program.Boot();
		// savedTime is 250 000 ms in the past; the start then shows two boxes.
		long away = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 250000;
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u => { u.nickName = "P"; u.tutorialIndex = 99; u.savedTime = away; }));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		Assert.Equal(2, Engine.FindAll(typeof(GoldBoxModel)).Count);
		// Held, no wave ends around the tap; a request already sent is answered before the gold is read.
		Hold(Play.Find<BattleManager>());
		// One GoldBoxTime later a third box appears.
		Engine.RunSeconds(float.Parse(Data.GetGameScriptData("GoldBoxTime")));
		Assert.Equal(3, Engine.FindAll(typeof(GoldBoxModel)).Count);

		double gold = Play.User.gold;
		Program.Execute("GoldBoxModel.OnBtn");
		Engine.RunFrames(2);
		// The gold credited must equal the gaingold string carried in the request.
		Assert.Equal(gold + double.Parse((string)Play.Sent("acquire_goldbox").Single().Attributes["gaingold"]), (double)Play.User.gold, 0);

		// An error reply: no gold, the error's toast, and the box can be tapped again.
		GSStandIn.SetError("acquire_goldbox", "{\"error\":\"2\"}");
		gold = Play.User.gold;
		Program.Execute("GoldBoxModel[1].OnBtn");
		Engine.RunFrames(2);
		Assert.Equal(gold, (double)Play.User.gold);
		Assert.Equal(Text("Ares_89"), Toast(Play.Find<BattleManager>()));
		// The failed box stays tappable: a third acquire_goldbox goes out, one for the first box
		// and two for box 1.
		Program.Execute("GoldBoxModel[1].OnBtn");
		Assert.Equal(3, Play.Sent("acquire_goldbox").Count);
		Assert.Empty(Engine.Exceptions);
	}
}
