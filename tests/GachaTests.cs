/*
 * Drives the gacha list, confirm popup and result reveal through their UI handlers, checking each
 * gatcha_character request as a (ShopId, Free) pair along with the balances and heroes it changes.
 * Each test starts a fresh battle and opens the gacha from the battle UI. Results are applied over
 * later frames, so tests wait on characterList's size instead of reading it at once. Ruby figures
 * agree across tests: from 300, a ten draw leaves 30 and a single elite draw leaves 270.
 */
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>Gacha: one and ten draws, free draws, the summon level, the reveal.</summary>
public class GachaTests
{
	static BattleManager OpenGacha()
	{
		var battle = Play.Start();
		Program.Execute("BattleUI.OnBtnGacha");
		return battle;
	}

	/// <summary>
	/// Every gatcha_character request sent so far, in order, as (ShopId, Free).
	/// </summary>
	static (long, long)[] Draws() => Play.Sent("gatcha_character").Select(r => ((long)r.Attributes["ShopId"], (long)r.Attributes["Free"])).ToArray();

	static string HeroName(int dbNum) => MonoSingleton<DataManager>.Instance.GetCharacterData(dbNum).name;

	[Fact]
	public void TenRubyDrawThroughTheConfirmPopupAddsTheHeroesAndLevelsUp()
	{
		var battle = OpenGacha();
		// Elite free time set to now, so the draw is charged.
		Play.User.freeEliteTime = TimeManager.Instance.GetTimeToLong();
		Program.Execute("GatchaListItem[1].ShowGatchaPopup");
		Assert.True(battle._battleUI.gatchaConfirmPopup.btnTen.interactable);

		// 300 ruby minus 270 for ten leaves 30, and the popup closes at once.
		Program.Execute("PopupGatchaConfirm.OnBtnTen");
		Assert.Equal(30, (int)Play.User.cashValue);
		Assert.False(battle._battleUI.gatchaConfirmPopup.gameObject.activeSelf);
		// Three starting heroes plus ten make 13.
		Assert.True(Engine.RunUntil(() => Play.User.characterList.Count == 13, 60));
		Assert.Equal(new[] { (4L, 0L) }, Draws());
		// The draw ends at summon level 2 with 0 experience; the level text and the level-up popup
		// follow a second later.
		Assert.Equal(2, Play.User.gambleLevel);
		Assert.Equal(0, Play.User.gambleExp);
		Engine.RunSeconds(1);
		Assert.Equal("Summon Lv.2", Play.Find<GambleLevelUI>().textLevel.text);
		Assert.True(battle._battleUI.gatchaResultUI.gatchaLevelUpPopup.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FreeDrawsChargeNothingAndRestartTheirCountdown()
	{
		var battle = OpenGacha();
		var normal = Play.Find<GatchaListItem>();
		Assert.Equal("Free", normal.textCost.text);

		// A drag cancels the tap; a plain tap draws.
		foreach (var tap in new[] { "OnPointerDown", "OnDrag", "OnPointerUp" }) Program.Execute("GatchaListItem." + tap);
		// Ten frames pass with no draw sent, so the drag cancelled the tap.
		Engine.RunFrames(10);
		Assert.Empty(Draws());
		Program.Execute("GatchaListItem.OnPointerDown");
		Program.Execute("GatchaListItem.OnPointerUp");
		Assert.True(Engine.RunUntil(() => Play.User.characterList.Count == 4, 60));
		Assert.Equal("one time", battle._battleUI.gatchaResultUI.anim.AnimationName);
		Assert.Equal(HeroName(1), battle._battleUI.gatchaResultUI.textName.text);
		Assert.True(Engine.RunUntil(() => battle._battleUI.gatchaResultUI.nodeOne.activeSelf, 60)); // the hero's card, at the animation's star
		// Entry 1 with its free time open draws at once, without the confirm popup.
		Program.Execute("GatchaListItem[1].ShowGatchaPopup");
		Assert.False(battle._battleUI.gatchaConfirmPopup.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => Play.User.characterList.Count == 5, 60));

		// Both free draws carry Free 1, shop 1 for normal and 3 for elite, and spend no magi or
		// ruby.
		Assert.Equal(new[] { (1L, 1L), (3L, 1L) }, Draws());
		Assert.Equal(0, (double)Play.User.magi);
		Assert.Equal(300, (int)Play.User.cashValue);
		// The normal entry now counts down from just under five minutes.
		Assert.Contains("00h:04m:5", normal.textTitle.text);

		// The wait runs out: the entry is free again.
		Play.User.freeNormalTime -= TimeSpan.FromSeconds(299).Ticks;
		// Moving the stored time back 299 s leaves about a second, so two seconds run it out and
		// it is cleared to 0.
		Engine.RunSeconds(2);
		Assert.Equal(0, Play.User.freeNormalTime);
		Assert.Equal("Free", normal.textCost.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TenDrawRevealShowsEachHeroAndACardOpensIt()
	{
		var ui = OpenGacha()._battleUI.gatchaResultUI;
		// 900 magi pays exactly for ten on the normal entry, leaving 0.
		Play.User.magi = 900;
		Program.Execute("GatchaListItem.OnBtnBuy10");
		Assert.True(Engine.RunUntil(() => ui.gameObject.activeSelf, 60));
		Assert.Equal(0, (double)Play.User.magi);
		Assert.Equal("ten time", ui.anim.AnimationName);

		// Each star of the animation shows the next hero's card; then the card list opens.
		Assert.True(Engine.RunUntil(() => ui.nodeOne.activeSelf, 60));
		Assert.Equal(HeroName(1), ui.textName.text);
		// A second later the reveal has reached the tenth hero and opened the card list.
		Engine.RunSeconds(1);
		Assert.Equal(HeroName(10), ui.textName.text);
		Assert.True(ui.node10.activeSelf);
		Assert.False(ui.nodeOne.activeSelf);

		// Result item 4 opens the fifth hero's card; one close returns to the list, a second hides
		// the result.
		Program.Execute("GatchaResultItem[4].OnBtn");
		Assert.True(ui.nodeOne.activeSelf);
		Assert.Equal(HeroName(5), ui.textName.text);
		Program.Execute("GatchaResultUI.OnBtnClose");
		Assert.True(ui.node10.activeSelf);
		Program.Execute("GatchaResultUI.OnBtnClose");
		Assert.False(ui.gameObject.activeSelf);

		// A list of one after it: that hero's card alone, no card list.
		var one = Play.User.characterList[0];
		ui.gameObject.SetActive(true);
		// A one-hero list reveals only that hero's card.
		ui.Initialize(new System.Collections.Generic.List<CharacterInfo> { one }, false);
		Assert.Equal(HeroName(one.dbNum), ui.textName.text);
		Engine.RunSeconds(1);
		Assert.True(ui.nodeOne.activeSelf);
		Assert.False(ui.node10.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ShortBalancesLockTheDraws()
	{
		var popup = OpenGacha()._battleUI.gatchaConfirmPopup;
		// The ticket entries with no tickets, the elite free time run out: nothing taken or sent.
		foreach (var entry in new[] { 2, 3 }) Program.Execute("GatchaListItem[" + entry + "].OnBtnBuy");
		// Both ticket counts are 0, so the ticket entries take nothing.
		Assert.Equal((0, 0), ((int)Play.User.normalTicketValue, (int)Play.User.eliteTicketValue));
		// With both free times set to now, the normal entry needs magi, of which the user has 0.
		Play.User.freeNormalTime = Play.User.freeEliteTime = TimeManager.Instance.GetTimeToLong();
		Program.Execute("GatchaListItem.OnBtnBuy");
		Program.Execute("GatchaListItem.OnBtnBuy10");
		Engine.RunFrames(10);
		Assert.Empty(Draws());
		Assert.Equal(0, (double)Play.User.magi);

		// 269 ruby is one short of the 270 ten draw but covers a single.
		Play.User.cashValue = 269;
		Program.Execute("GatchaListItem[1].ShowGatchaPopup");
		Assert.True(popup.btnOne.interactable);
		Assert.False(popup.btnTen.interactable);

		// One elite ticket allows one draw but not ten; spending it sends shop 7 with Free 0.
		Play.User.eliteTicketValue = 1;
		Program.Execute("GatchaListItem[3].ShowGatchaPopup");
		Assert.True(popup.nodeElite.activeSelf);
		Assert.True(popup.btnOne.interactable);
		Assert.False(popup.btnTen.interactable);
		Program.Execute("PopupGatchaConfirm.OnBtnOne");
		Assert.Equal(0, (int)Play.User.eliteTicketValue);
		Assert.Equal(new[] { (7L, 0L) }, Draws());
	}

	[Fact]
	public void DrawRepliesAreTakenAsTheServerSendsThem()
	{
		var battle = OpenGacha();
		// The canned reply sets the hero's id, level and soul level and the summon level and
		// experience, which are checked as sent.
		GSStandIn.SetReply("gatcha_character", "{\"Result\":[{\"id\":50,\"dbNum\":2,\"level\":5,\"soulLevel\":3,\"grade\":1,\"activeSkill\":4}],\"gambleExp\":7,\"gambleLevel\":3,\"gambleLevelUp\":false}");
		Program.Execute("GatchaListItem.OnBtnBuy");
		Assert.True(Engine.RunUntil(() => Play.User.GetCharacterInfo(50) != null, 60));
		Assert.Equal(5, (int)Play.User.GetCharacterInfo(50).levelValue);
		Assert.Equal(3, (int)Play.User.GetCharacterInfo(50).soulLevelValue);
		Assert.Equal(3, Play.User.gambleLevel);
		Assert.Equal(7, Play.User.gambleExp);
		Assert.Empty(Engine.Exceptions);

		// An error reaches HandleErrorCode; the ruby taken is not given back.
		Play.User.freeEliteTime = TimeManager.Instance.GetTimeToLong();
		GSStandIn.SetError("gatcha_character", "{\"error\":\"2\"}");
		Program.Execute("GatchaListItem[1].OnBtnBuy");
		Engine.RunFrames(10);
		Assert.Equal("Not enough resources.", battle._battleUI.toast.textString.text);
		Assert.Equal(270, (int)Play.User.cashValue);
		// Still four heroes: three at the start plus the one from the earlier reply.
		Assert.Equal(4, Play.User.characterList.Count);
		Assert.Empty(Engine.Exceptions);
	}
}
