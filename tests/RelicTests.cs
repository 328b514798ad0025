/*
 * Drives the relic tab end to end: each test signs in a player through GSStandIn, taps UI handlers
 * by name, answers relic events with canned JSON and then checks both Play.User and the on-screen
 * texts. OpenRelics builds a returning player whose sign-in data carries the wanted points,
 * pieces, ruby and relics, waits for the battle to run, and only then opens the tab, so every
 * later tap assumes that scene. Relic shapes one relic entry for both the sign-in data and the
 * fake replies. Refusal tests check that no event was sent, since the client must reject before
 * reaching the server.
 */
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Relics: draw, upgrade, lock, reset one and reset all, from the battle scene's relic tab.</summary>
public class RelicTests
{
	/// <summary>
	/// Concatenates one relic entry with isLock as a JSON literal; for example Relic(2, 1, true)
	/// gives {"dbNum":2,"level":1,"isLock":true}.
	/// </summary>
	static string Relic(int dbNum, int level, bool locked = false) => "{\"dbNum\":" + dbNum + ",\"level\":" + level + ",\"isLock\":" + (locked ? "true" : "false") + "}";
	/// <summary>
	/// The tests pair Row(i) with relicList[i], so the order of relics passed in decides which row
	/// a later tap or text check reaches.
	/// </summary>
	static RelicListItem Row(int i = 0) => Play.Find<RelicListItem>(i);

	/// <summary>A returning player signs in holding these relic points, pieces, ruby and relics, and opens the relic tab.</summary>
	static RelicUI OpenRelics(double points, double pieces, int ruby, params string[] relics)
	{
		Program.Boot();
		// Registered after Boot and before the start tap, so the connect request that
		// TitleUI.OnBtnStart causes is answered with this player.
		GSStandIn.SetReply("GooglePlayConnectRequest", r =>
		{
			// Starts from a serialised UserData so every other field keeps its default, then
			// overwrites only the relic and ruby fields below.
			var data = JObject.Parse(JsonUtility.ToJson(new UserData { nickName = "Player", tutorialIndex = int.MaxValue }));
			data["relicPoint"] = points;
			data["relicPiece"] = pieces;
			data["cash"] = ruby;
			// Joins the relic strings inside brackets to form the JSON array; with no relics this
			// becomes an empty array.
			data["relicList"] = JArray.Parse("[" + string.Join(",", relics) + "]");
			return GSReply.Data("{\"player_Data\":" + data.ToString(Newtonsoft.Json.Formatting.None) + ",\"version\":\"" + Application.version + "\"}");
		});
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		// RunUntil returns false if the condition never holds within its limit, which fails the
		// test here instead of letting later taps run outside the battle.
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		Tap("BattleUI.OnBtnRelic");
		return Play.Find<RelicUI>();
	}

	[Fact]
	public void DrawRevealsTheNewRelicAndRaisesTheNextPrice()
	{
		Play.Start();
		Tap("BattleUI.OnBtnRelic");
		var ui = Play.Find<RelicUI>();
		// A fresh player's first draw costs 0; once one relic is owned the shown price becomes
		// 200.
		Assert.Equal("0", ui.textGatchaCost.text);

		// The canned reply sets the owned list to exactly relic 2 at level 1 and the points to 0,
		// which the checks below read back.
		GSStandIn.SetReply("relic_gatcha", "{\"relicList\":[" + Relic(2, 1) + "],\"relic\":" + Relic(2, 1) + ",\"relicPoint\":0}");
		Tap("RelicUI.OnBtnGatcha");

		Assert.Single(Play.Sent("relic_gatcha"));
		Assert.Equal(2, Play.User.relicList.Single().dbNum);
		Assert.Equal("Golden Scale Lv1", Row().textName.text);
		Assert.Equal("200", ui.textGatchaCost.text);
		// The reveal covers the row until its animation's "change" event, and the screen's back image until it ends.
		Assert.True(Row().imageEmpty.gameObject.activeSelf && ui.imageBack.gameObject.activeSelf);
		// The row's cover goes within the wait while the back image still shows; three more
		// seconds end the reveal and hide the back image too.
		Assert.True(Engine.RunUntil(() => !Row().imageEmpty.gameObject.activeSelf, 60));
		Assert.True(ui.imageBack.gameObject.activeSelf);
		Engine.RunSeconds(3);
		Assert.False(ui.imageBack.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DrawIsRefusedShortOfPointsOrWithEveryRelicOwned()
	{
		// 199 points is one short of the 200 a draw costs with one relic owned, so the draw is
		// refused locally.
		OpenRelics(199, 0, 300, Relic(1, 1));
		Tap("RelicUI.OnBtnGatcha");
		Assert.Equal("Not enough resources.", Toast);

		// A promoted relic (grade 2 of relic 2) counts as owned.
		OpenRelics(5000, 0, 300, Relic(1, 1), Relic(6, 1), Relic(3, 1), Relic(4, 1));
		Tap("RelicUI.OnBtnGatcha");
		Assert.Equal("You already own every relic.", Toast);
		Assert.Empty(Play.Sent("relic_gatcha"));
	}

	[Fact]
	public void UpgradePaysRelicPointsAndShowsTheNewLevel()
	{
		var ui = OpenRelics(100, 0, 300, Relic(1, 2));
		// A level-2 Iron Banner (relic 1) costs 15 points to raise; at level 3 the shown cost
		// becomes 20.
		Assert.Equal("15", Row().textCost.text);

		GSStandIn.SetReply("relic_upgrade", "{\"relicInfo\":" + Relic(1, 3) + ",\"relicPoint\":85,\"relicPiece\":0}");
		Tap("RelicListItem.OnBtnUp");

		// The server event names the relic by its dbNum, sent as a long attribute relicDBNum.
		Assert.Equal(1L, Play.Sent("relic_upgrade").Single().Attributes["relicDBNum"]);
		Assert.Equal(3, (int)Play.User.relicList.Single().levelValue);
		Assert.Equal("Iron Banner Lv3", Row().textName.text);
		Assert.Equal("20", Row().textCost.text);
		// The shown balance comes from the reply's relicPoint: 100 - 15 = 85.
		Assert.Equal("85", ui.textRelicPoint.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UpgradeCostsPointsBelowTheMaxLevelAndPiecesAtIt()
	{
		// 14 points are one short of relic 1's 15, and 4 pieces one short of the 5 that promoting
		// relic 2 at level 5 needs, so both taps are refused before sending.
		OpenRelics(14, 4, 300, Relic(1, 2), Relic(2, 5));
		Tap("RelicListItem[0].OnBtnUp");
		Tap("RelicListItem[1].OnBtnUp");
		Assert.Empty(Play.Sent("relic_upgrade"));
		Assert.Equal("Promote", Row(1).textBtnName.text);
		Assert.Equal("5", Row(1).textCost.text);

		OpenRelics(0, 5, 300, Relic(2, 5));
		// Promotion replaces relic 2 with relic 6 at level 1, whose button returns to Upgrade with
		// a point cost of 20.
		GSStandIn.SetReply("relic_upgrade", "{\"relicInfo\":" + Relic(6, 1) + ",\"relicPoint\":0,\"relicPiece\":0}");
		Tap("RelicListItem.OnBtnUp");
		Assert.Equal(2L, Play.Sent("relic_upgrade").Single().Attributes["relicDBNum"]);
		Assert.Equal(6, Play.User.relicList.Single().dbNum);
		Assert.Equal("Upgrade", Row().textBtnName.text);
		Assert.Equal("20", Row().textCost.text);
	}

	[Fact]
	public void LockTakesTheServersRelicAndRaisesTheResetAllCost()
	{
		var ui = OpenRelics(0, 0, 300, Relic(1, 1), Relic(2, 1));
		// With nothing locked reset all costs 200 ruby; each locked relic adds 50, so one lock
		// gives 250 and two give 300.
		Assert.Equal("200", ui.textResetAllCost.text);

		GSStandIn.SetReply("relic_lock", "{\"relicInfo\":" + Relic(2, 1, true) + "}");
		Tap("RelicListItem[1].OnBtnLock");

		Assert.Equal(2L, Play.Sent("relic_lock").Single().Attributes["relicDBNum"]);
		Assert.True(Play.User.relicList[1].isLock);
		Assert.Equal("Locked", Row(1).textLock.text);
		Assert.Equal("250", ui.textResetAllCost.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ResetOneCostsRubyAndRefreshesTheSquadsStats()
	{
		var ui = OpenRelics(0, 0, 300, Relic(5, 10), Relic(2, 3));
		// Picks the list entry of the hero in the first squad slot so its shown attack can be
		// compared after the reset.
		var hero = Engine.FindAll(typeof(CharacterListItem)).Cast<CharacterListItem>().First(c => c.GetInfo().id == Play.User.squad[0]);
		int attack = int.Parse(hero.textAttackValue.text);

		Tap("RelicUI.OnBtnReset");
		Tap("RelicListItem[0].OnBtnReset");
		var popup = Play.Find<PopupRelicReset>();
		// A single reset costs 50 ruby, taking 300 to the 250 the reply reports.
		Assert.Equal("50", popup.textCost.text);
		GSStandIn.SetReply("relic_reset", "{\"cash\":250,\"relicList\":[" + Relic(5, 1) + "," + Relic(2, 3) + "],\"relicPoint\":1000}");
		Tap("PopupRelicReset.OnBtnConfirm");

		Assert.Equal(5L, Play.Sent("relic_reset").Single().Attributes["relicDBNum"]);
		Assert.Equal(250, (int)Play.User.cashValue);
		// The point text uses thousands separators, so 1000 reads 1,000.
		Assert.Equal("1,000", ui.textRelicPoint.text);
		Assert.Equal(new[] { "Iron Banner Lv1", "Golden Scale Lv3" }, new[] { Row(0).textName.text, Row(1).textName.text });
		Assert.False(popup.gameObject.activeSelf);
		// The squad's attack relic fell from +38% to +20%.
		Assert.True(int.Parse(hero.textAttackValue.text) < attack);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ResetAllChargesASurchargePerLockedRelic()
	{
		var ui = OpenRelics(0, 0, 300, Relic(1, 3, true), Relic(2, 2));
		Tap("RelicUI.OnBtnResetAll");
		// One locked relic raises reset all from 200 to 250 ruby.
		Assert.Equal("250", Play.Find<PopupRelicReset>().textCost.text);

		GSStandIn.SetReply("relic_reset_all", "{\"cash\":50,\"relicList\":[" + Relic(1, 3, true) + "," + Relic(2, 1) + "],\"relicPoint\":15}");
		Tap("PopupRelicReset.OnBtnConfirm");

		Assert.Single(Play.Sent("relic_reset_all"));
		Assert.Equal(50, (int)Play.User.cashValue);
		Assert.Equal("15", ui.textRelicPoint.text);
		// The locked relic keeps level 3 in the reply while the unlocked one falls to level 1.
		Assert.Equal(new[] { "Iron Banner Lv3", "Golden Scale Lv1" }, new[] { Row(0).textName.text, Row(1).textName.text });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ResetsAreRefusedWithEveryRelicLockedOrTooLittleRuby()
	{
		// With every relic locked, reset all is refused before any popup opens.
		OpenRelics(0, 0, 300, Relic(1, 1, true), Relic(2, 1, true));
		Tap("RelicUI.OnBtnResetAll");
		Assert.Equal("Every relic is locked.", Toast);
		Assert.Empty(Engine.FindAll(typeof(PopupRelicReset)));

		// Two locked relics make reset all cost 300.
		OpenRelics(0, 0, 299, Relic(1, 1, true), Relic(2, 1, true), Relic(3, 1));
		Tap("RelicUI.OnBtnResetAll");
		Tap("PopupRelicReset.OnBtnConfirm");
		Assert.Equal("Not enough resources.", Toast);

		// 49 ruby is one short of the 50 a single reset costs.
		OpenRelics(0, 0, 49, Relic(1, 1));
		Tap("RelicUI.OnBtnReset");
		Tap("RelicListItem.OnBtnReset");
		Tap("PopupRelicReset.OnBtnConfirm");
		Assert.Equal("Not enough resources.", Toast);
		Assert.Empty(Play.Sent("relic_reset_all").Concat(Play.Sent("relic_reset")));
	}

	[Fact]
	public void ErrorRepliesReachHandleErrorCodeAndFreeTheButtons()
	{
		OpenRelics(500, 0, 300, Relic(1, 1));
		// SetError makes the event fail with this body, the error code's enum number written as a
		// string.
		GSStandIn.SetError("relic_gatcha", "{\"error\":\"" + (int)ErrorCode.CODE_RELIC_HAVE_ALL + "\"}");
		Tap("RelicUI.OnBtnGatcha");
		Assert.Equal("You already own every relic.", Toast);
		// A second send after the error shows the button was released rather than left waiting.
		Tap("RelicUI.OnBtnGatcha");
		Assert.Equal(2, Play.Sent("relic_gatcha").Count);

		GSStandIn.SetError("relic_upgrade", "{\"error\":\"" + (int)ErrorCode.CODE_NOT_ENOUGH_RELIC_POINT + "\"}");
		Tap("RelicListItem.OnBtnUp");
		Assert.Equal("Not enough resources.", Toast);
		Tap("RelicListItem.OnBtnUp");
		Assert.Equal(2, Play.Sent("relic_upgrade").Count);
		// The refused upgrade leaves the level at 1 and the 500 points untouched.
		Assert.Equal(1, (int)Play.User.relicList.Single().levelValue);
		Assert.Equal(500, (double)Play.User.relicPointValue);
	}
}
