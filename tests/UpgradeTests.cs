/*
 * Tests hero upgrade, promotion and soul reset as the player drives them from the hero screen.
 * Open signs in with a fixed roster and stones and opens one hero; Pick taps heroes in a list by
 * ID; Reply queues the server's answer built from the hero as the profile holds it. Tests check
 * what the screen shows before sending, what the request carries, and how the profile takes the
 * server's answer. Refusals on the device must send nothing, and error replies must leave the
 * profile unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Hero upgrade with material heroes, promotion and soul reset, from the hero screen.</summary>
public class UpgradeTests
{
	/// <summary>
	/// Signs in with the start squad (#1-#3), heroes #4-#11 (grades 1,1,1,1,1,2,3,6) and ten of each
	/// stone, changed as given, and opens hero #id's screen.
	/// </summary>
	static CharacterInfoUI Open(uint id, Action<UserData> change = null)
	{
		Program.Boot();
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u =>
		{
			u.nickName = "Player"; u.tutorialIndex = int.MaxValue;
			// These table numbers become heroes #4 to #11 after the starting squad.
			foreach (var db in new[] { 1, 2, 3, 4, 5, 6, 11, 26 }) u.AcquireCharacter(db);
			u.inventory.Add(new Item { itemDBNum = 1, count = 10, itemID = 1 });
			u.inventory.Add(new Item { itemDBNum = 2, count = 10, itemID = 2 });
			change?.Invoke(u);
			// Every hero is prepared for saving after the test's change so that change reaches the
			// sign-in reply.
			u.characterList.ForEach(c => c.PrepareSave());
		}));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		// The hero screen opens by the ID of the tapped icon.
		Program.Execute("BattleUI.OnSelectCharacterIcon " + id);
		return Play.Find<CharacterInfoUI>();
	}

	/// <summary>
	/// Only items whose parent is the given list count, so the same hero shown in another list is
	/// left out.
	/// </summary>
	static IEnumerable<CharacterItem> Items(GameObject list) => Engine.FindAll(typeof(CharacterItem)).Cast<CharacterItem>().Where(i => i.transform.parent == list.transform);

	static void Pick(GameObject list, params uint[] ids)
	{
		// Single fails the test when a hero is not offered in that list.
		foreach (var id in ids) Items(list).Single(i => i.GetID() == id).OnBtnSelect();
	}

	/// <summary>The server's answer: hero #id changed as given, the stones left, and the result flag.</summary>
	static void Reply(string key, uint id, Action<CharacterInfo> change, int upStones, int gradeStones, string flag)
	{
		// The hero is copied by a JSON round trip so the change affects only the reply, not the
		// live profile.
		var hero = JsonUtility.FromJson<CharacterInfo>(JsonUtility.ToJson(Play.User.GetCharacterInfo(id)));
		// Load runs before the change and PrepareSave after it, matching how the profile reads and
		// writes its heroes.
		hero.Load(); change(hero); hero.PrepareSave();
		// The flag is inserted raw as the last member, for example "success":true.
		GSStandIn.SetReply(key, "{\"characterInfo\":" + JsonUtility.ToJson(hero) + ",\"inventory\":[{\"itemDBNum\":1,\"count\":" + upStones
			+ ",\"itemID\":1},{\"itemDBNum\":2,\"count\":" + gradeStones + ",\"itemID\":2}],\"equipmentList\":[]," + flag + "}");
	}

	/// <summary>
	/// A missing item counts as 0 stones.
	/// </summary>
	static int Stones(int db) => Play.User.GetItem(db)?.count ?? 0;

	[Fact]
	public void UpgradeConsumesTheMaterialsAndTheServerRaisesTheHero()
	{
		// Hero #6 is locked so it must not be offered as material.
		var ui = Open(1, u => u.GetCharacterInfo(6).isLock = true).upgradeUI;
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");
		Assert.Equal(new uint[] { 4, 5, 7, 8, 9, 10, 11 }, Items(ui.nodeCharacterList).Select(i => i.GetID()).OrderBy(i => i));   // not the squad, the target or a locked hero
		Pick(ui.nodeCharacterList, 4, 5);
		Assert.Equal("Success chance 100%", ui.textUpgradeRate.text);
		Assert.Equal("2/10", ui.textUpgradeItemCount.text);

		// The server answer raises the hero to +1 and leaves 8 up stones.
		Reply("character_upgrade", 1, h => h.upgrade = 1, 8, 10, "\"success\":true");
		Program.Execute("CharacterUpgradeUI.OnBtnUpgrade");
		Engine.RunFrames(2);

		var sent = Play.Sent("character_upgrade").Single();
		Assert.Equal(1L, sent.Attributes["characterID"]);
		// The material IDs are sent as a JSON array.
		Assert.Equal("[4,5]", sent.Attributes["characterList"]);
		Assert.Equal(1, Play.User.GetCharacterInfo(1).upgrade);
		// The material heroes are removed from the profile.
		Assert.Null(Play.User.GetCharacterInfo(4));
		Assert.Null(Play.User.GetCharacterInfo(5));
		Assert.Equal(8, Stones(1));
		// The result animation name "succes" is compared as it stands.
		Assert.Equal("succes", ui.animResult.AnimationName);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UpgradeChanceAndCostFollowGradesAndMaterials()
	{
		var ui = Open(9, u => u.GetCharacterInfo(9).upgrade = 3).upgradeUI;   // grade 2 at +3
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");

		Pick(ui.nodeCharacterList, 5);      // grade 1 under grade 2: KnightUpChance1 50, less 3 x KnightUpChanceDown 10
		Assert.Equal("Success chance 20%", ui.textUpgradeRate.text);
		Assert.Equal("2/10", ui.textUpgradeItemCount.text);
		Pick(ui.nodeCharacterList, 10, 6, 7, 8, 11);   // the sixth is ignored
		Assert.Equal("Success chance 100%", ui.textUpgradeRate.text);
		Assert.Equal("5/5", ui.textSelectedCount.text);
		Assert.Equal("10/10", ui.textUpgradeItemCount.text);
	}

	[Fact]
	public void UpgradeRefusesShortStonesAndTheCapAndAsksBeforeSpendingSoul()
	{
		// Only 3 up stones are left, and hero #5 gets a soul level of 3.
		var info = Open(9, u => { u.inventory[0].count = 3; u.GetCharacterInfo(5).soulLevelValue = 3; });
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");
		Pick(info.upgradeUI.nodeCharacterList, 4, 6);
		Program.Execute("CharacterUpgradeUI.OnBtnUpgrade");
		Assert.Equal("Not enough Up Stones.", Toast);

		// At +5 hero #9 can go no higher, and the refusal comes before anything is sent.
		Play.User.GetCharacterInfo(9).upgrade = 5;
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");
		Pick(info.upgradeUI.nodeCharacterList, 4);
		Program.Execute("CharacterUpgradeUI.OnBtnUpgrade");
		Assert.Equal("This hero is already at +5.", Toast);
		Play.User.GetItem(1).count = 10;

		Program.Execute("BattleUI.OnSelectCharacterIcon 11");   // grade 6 stops at 6MaxKnightUp
		Play.User.GetCharacterInfo(11).upgrade = 10;
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");
		Pick(info.upgradeUI.nodeCharacterList, 4);
		Program.Execute("CharacterUpgradeUI.OnBtnUpgrade");
		Assert.Equal("This hero is at its highest upgrade.", Toast);
		Assert.Empty(Play.Sent("character_upgrade"));

		Play.User.GetCharacterInfo(11).upgrade = 0;
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");
		// Hero #5 has a soul level, so choosing it opens a warning before anything is sent.
		Pick(info.upgradeUI.nodeCharacterList, 5);
		Program.Execute("CharacterUpgradeUI.OnBtnUpgrade");
		Assert.True(info.popupSoulTransition.gameObject.activeSelf);
		Assert.Empty(Play.Sent("character_upgrade"));

		// The server reports failure: the upgrade stays at 0, but material #5 is still used up.
		Reply("character_upgrade", 11, h => { }, 3, 10, "\"success\":false");
		Program.Execute("PopupCautionSoulTransition.OnBtnConfirm");
		Engine.RunFrames(2);
		Assert.Equal(0, Play.User.GetCharacterInfo(11).upgrade);
		Assert.Null(Play.User.GetCharacterInfo(5));
		Assert.Equal("fail", info.upgradeUI.animResult.AnimationName);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PromotionFeedsTheGaugeThenPromotesAtPlusFive()
	{
		// Hero #1 is at +5 with a 50% gauge.
		var ui = Open(1, u => { u.GetCharacterInfo(1).upgrade = 5; u.GetCharacterInfo(1).promotionExpValue = 50; }).promotionUI;
		Program.Execute("CharacterInfoUI.OnBtnPromotion");
		Pick(ui.nodeCharacterList, 4);
		// One grade 1 hero adds 25 points, raising the gauge from 50 to 75.
		Assert.Equal("75%", ui.expGageUI.gageValue.text);
		Reply("character_promotion", 1, h => h.promotionExpValue = 75, 10, 10, "\"promotion\":false");
		Program.Execute("CharacterPromotionUI.OnBtnProcess");
		Engine.RunFrames(2);
		Assert.Equal(75, (int)Play.User.GetCharacterInfo(1).promotionExpValue);
		// Feeding removes the material hero.
		Assert.Null(Play.User.GetCharacterInfo(4));

		Program.Execute("CharacterPromotionUI.OnBtnAll1");   // one grade 1 hero fills the gauge; the rest are refused
		Assert.Equal("100%", ui.expGageUI.gageValue.text);
		Assert.Equal("1/5", ui.textSelectedCount.text);
		Assert.True(ui.btnPromotion.gameObject.activeSelf);
		// The answer promotes hero #1 to grade 2, resets it to +0 with an empty gauge, and leaves
		// 9 grade stones.
		Reply("character_promotion", 1, h => { h.grade = 2; h.dbNum = 6; h.upgrade = 0; h.promotionExpValue = 0; }, 10, 9, "\"promotion\":true");
		Program.Execute("CharacterPromotionUI.OnBtnPromotion");
		Engine.RunFrames(2);

		// Only hero #5 goes with the promotion, because the gauge was already full.
		Assert.Equal("[5]", Play.Sent("character_promotion").Last().Attributes["characterList"]);
		Assert.Equal(2, Play.User.GetCharacterInfo(1).grade);
		Assert.Null(Play.User.GetCharacterInfo(5));
		Assert.Equal(9, Stones(2));
		Assert.Equal("2/9", ui.textPromotionItemCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PromotionRefusesAFullGaugeShortStonesAndTheTopGrade()
	{
		// The gauge is at 75 and there are no grade stones.
		var info = Open(1, u => { u.GetCharacterInfo(1).upgrade = 5; u.GetCharacterInfo(1).promotionExpValue = 75; u.inventory[1].count = 0; });
		var ui = info.promotionUI;
		Program.Execute("CharacterInfoUI.OnBtnPromotion");
		Program.Execute("CharacterPromotionUI.OnBtnProcess");  // nothing picked
		// Hero #4 fills the gauge, and hero #5 is refused with a toast.
		Pick(ui.nodeCharacterList, 4, 5);
		Assert.Equal("The promotion gauge is full.", Toast);
		Assert.Equal("1/5", ui.textSelectedCount.text);
		Program.Execute("CharacterPromotionUI.OnBtnPromotion");
		// With the gauge full, promotion is refused for want of grade stones.
		Assert.Equal("Not enough Grade Stones.", Toast);

		Play.User.GetCharacterInfo(1).upgrade = 4;           // a full gauge below +5 only feeds
		Program.Execute("CharacterInfoUI.OnBtnPromotion");
		Pick(ui.nodeCharacterList, 4);
		// Below +5, a full gauge does not show the promotion button.
		Assert.False(ui.btnPromotion.gameObject.activeSelf);
		Assert.Empty(Play.Sent("character_promotion"));

		Program.Execute("BattleUI.OnSelectCharacterIcon 11");
		Program.Execute("CharacterInfoUI.OnBtnPromotion");
		// Hero #11 is grade 6, so both buttons are disabled and no stones are counted.
		Assert.False(ui.btnPromotion.interactable);
		Assert.False(ui.btnProcess.interactable);
		Assert.Equal("0/0", ui.textPromotionItemCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnEmptyPassiveCellShowsNoSkill()
	{
		var info = Open(1, u => MonoSingleton<DataManager>.Instance.GetCharacterData(1).passiveSkill[5] = -1);   // the loader's empty cell
		Assert.Equal(6, info.detailUI.nodeSkillContent.transform.childCount);   // the active skill and five passives
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SoulResetShowsTheSoulReturnedAndTakesTheServersLevelSoulAndRuby()
	{
		var info = Open(3, u => u.GetCharacterInfo(3).soulLevelValue = 4);
		Program.Execute("CharacterInfoUI.OnBtnSoulReset");
		Assert.Equal("600", info.popupSoulReset.textGainSoul.text);   // the soul of levels 1-3

		// The server answer sets soul level 1, magi 600 and cash 200.
		GSStandIn.SetReply("soul_reset", "{\"info\":{\"id\":3,\"soulLevel\":1,\"equipment\":[0,0,0,0,0,0]},\"magi\":\"600\",\"cash\":200}");
		Program.Execute("PopupSoulReset.OnBtnConfirm");
		Engine.RunFrames(2);

		// The request names the hero by its ID.
		Assert.Equal(3L, Play.Sent("soul_reset").Single().Attributes["characterID"]);
		Assert.Equal(1, (int)Play.User.GetCharacterInfo(3).soulLevelValue);
		Assert.Equal(600d, (double)Play.User.magi);
		Assert.Equal(200, (int)Play.User.cashValue);
		Assert.Empty(Engine.Exceptions);

		Play.User.cashValue = 99;                            // SoulLvResetPrice is 100
		Program.Execute("CharacterInfoUI.OnBtnSoulReset");
		Program.Execute("PopupSoulReset.OnBtnConfirm");
		Assert.Equal("Not enough resources.", Toast);
		// The refused reset sends nothing more.
		Assert.Single(Play.Sent("soul_reset"));
	}

	[Fact]
	public void ErrorRepliesReachHandleErrorCodeAndChangeNothing()
	{
		var info = Open(1, u => u.GetCharacterInfo(3).soulLevelValue = 4);
		// All three actions are answered with error 6.
		foreach (var key in new[] { "character_upgrade", "character_promotion", "soul_reset" }) GSStandIn.SetError(key, "{\"error\":\"6\"}");
		Program.Execute("CharacterInfoUI.OnBtnUpgrade");
		Pick(info.upgradeUI.nodeCharacterList, 4);
		Program.Execute("CharacterUpgradeUI.OnBtnUpgrade");
		Engine.RunFrames(2);
		Assert.Equal("Error : can't find character", Toast);
		Assert.NotNull(Play.User.GetCharacterInfo(4));
		// The failed upgrade keeps the material hero and all ten stones.
		Assert.Equal(10, Stones(1));

		Program.Execute("CharacterInfoUI.OnBtnPromotion");
		Pick(info.promotionUI.nodeCharacterList, 4);
		Program.Execute("CharacterPromotionUI.OnBtnProcess");
		Engine.RunFrames(2);
		Assert.NotNull(Play.User.GetCharacterInfo(4));
		Assert.True(info.promotionUI.btnProcess.interactable);   // the player may try again

		Program.Execute("BattleUI.OnSelectCharacterIcon 3");
		Program.Execute("CharacterInfoUI.OnBtnSoulReset");
		Program.Execute("PopupSoulReset.OnBtnConfirm");
		Engine.RunFrames(2);
		// The failed soul reset leaves soul level 4.
		Assert.Equal(4, (int)Play.User.GetCharacterInfo(3).soulLevelValue);
		// The ruby stays at the 300 this sign-in gave.
		Assert.Equal(300, (int)Play.User.cashValue);
		// Exactly one request went out per action.
		Assert.Equal(3, GSStandIn.Requests.Count(r => r.EventKey is "character_upgrade" or "character_promotion" or "soul_reset"));
		Assert.Empty(Engine.Exceptions);
	}
}
