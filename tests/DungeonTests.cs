using System;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Forgotten dungeon (challenge, clear, sweep, resets) and the side-dungeon bosses (find, screen, clear, daily reset).</summary>
public class DungeonTests
{
	/// <summary>
	/// Finds the item's num from its data entry under the given key, then returns the user's held
	/// count of that num, or 0 when the user holds none.
	/// </summary>
	static int Count(string item) => Play.User.GetItem(MonoSingleton<DataManager>.Instance.GetItemData(item).num)?.count ?? 0;

	/// <summary>The dungeon as the server sends it (reset time in JavaScript milliseconds).</summary>
	static string Dungeon(int current, int max, long reset, int resets) =>
		"{\"maxFloor\":" + max + ",\"currentFloor\":" + current + ",\"resetTime\":" + reset + ",\"resetCount\":" + resets + "}";

	/// <summary>A clear or sweep reply: the new dungeon, the relic balances (all won now) and the drops.</summary>
	static string Won(string dungeon, int point, int piece, string drops) => "{\"dungeonInfo\":" + dungeon + ",\"relicPoint\":" + point + ",\"relicPiece\":" + piece
		+ ",\"acquireRelicPoint\":" + point + ",\"acquireRelicPiece\":" + piece + ",\"dropList\":[" + drops + "]}";

	/// <summary>
	/// A bifInfo as the server sends it: a reset time and a single find-list entry for boss dbnum
	/// with its found and cleared counts.
	/// </summary>
	static string Bif(int dbnum, int found, int cleared, long reset) =>
		"{\"resetTime\":" + reset + ",\"slaveFindList\":[{\"dbnum\":" + dbnum + ",\"slaveFindCount\":" + found + ",\"slaveClearCount\":" + cleared + "}]}";

	/// <summary>Signs in a player who reached maxStage, changed as given, and waits for the battle.</summary>
	static BattleManager SignIn(int maxStage, Action<UserData> change = null)
	{
		Program.Boot();
		// The connect reply is queued before any frame runs, so it is ready when boot sends its
		// request. The callback edits the user that SignInReply builds; maxStage is private, so it
		// is set by reflection before the test's own change is applied.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u =>
		{
			u.nickName = "P"; u.tutorialIndex = int.MaxValue;
			typeof(UserData).GetField("maxStage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(u, maxStage);
			change?.Invoke(u);
		}));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		return Play.Find<BattleManager>();
	}

	[Fact]
	public void DungeonFloorBossClearedWinsRelicsAndTheNextFloor()
	{
		var battle = SignIn(20);
		Program.Execute("BattleUI.ShowForgottenDungeon");
		var screen = Play.Find<ForgottenDungeonUI>();
		// A fresh player starts on floor 1 with a free reset, and sweep is locked because its lock
		// image is shown.
		Assert.Equal(("Floor 1", "Free reset", true), (screen.textCurrentFloor.text, screen.textInitFree.text, screen.imageSweepLock.gameObject.activeSelf));

		int stones = Count("UpStone");
		Program.Execute("ForgottenDungeonUI.OnBtnChallenge");
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.BattleForgottenDungeon, 600));
		Assert.Equal(Text("LostBoss_1"), battle._battleUI._monsterUI.textMonsterName.text.Split('\n').Last());
		// The clear reply is queued only after the dungeon battle starts and is answered when the
		// boss falls. It sets the current floor to 2 and the best floor to 1, grants 10 relic
		// points and 1 piece, and drops two of item num 1.
		GSStandIn.SetReply("forgotten_dungeon_clear", Won(Dungeon(2, 1, 0, 0), 10, 1, "{\"num\":1,\"count\":2}"));
		var popup = battle._battleUI.forgottenDungeonResultPopup;
		// 60 * 120 frames gives the fight two minutes of game time.
		Assert.True(Engine.RunUntil(() => popup.gameObject.activeSelf, 60 * 120));

		// The clearFloor attribute is read back as a long, so the expected value is 1L rather than
		// 1.
		Assert.Equal(1L, Play.Sent("forgotten_dungeon_clear").Single().Attributes["clearFloor"]);
		Assert.Equal(("Floor 1 cleared!", "10", "1"), (popup.textTitle.text, popup.textRelicPoint.text, popup.textRelicPiece.text));
		Assert.Equal((10.0, 1.0, 2), ((double)Play.User.relicPointValue, (double)Play.User.relicPieceValue, (int)Play.User.forgottenDungeonInfo.currentFloorValue));
		// Drops are credited some frames after the popup opens, so the count is checked only after
		// ten more frames; the rise of 2 is the drop of num 1.
		Engine.RunFrames(10);
		Assert.Equal(stones + 2, Count("UpStone"));

		Program.Execute("PopupForgottenDungeonResult.OnBtnStage");
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.BattleForgottenDungeon, 600));
		Assert.Equal("Floor 2", battle._battleUI._stageInfoUI.textStage.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void VipSweepCreditsItsDropsThenFreeAndPaidResets()
	{
		// A VIP player on floor 1 with best floor 5, a reset made now, and all three paid resets
		// already used.
		SignIn(20, u => { u.vip = true; u.forgottenDungeonInfo = JsonUtility.FromJson<ForgottenDungeonInfo>(Dungeon(1, 5, JsNow, 3)); });
		Program.Execute("BattleUI.ShowForgottenDungeon");
		var screen = Play.Find<ForgottenDungeonUI>();
		Assert.False(screen.imageSweepLock.gameObject.activeSelf);
		// The counter shows resets left out of three: a reset count of 3 gives 0/3.
		Assert.StartsWith(Text("Ares_210") + " 0/3", screen.textInitFree.text);
		int stones = Count("UpStone"), gear = Count("E_UpStone1"), chips = Count("RelicChip");
		// The sweep reply moves the player to floor 6 and grants 150 relic points and 4 pieces. It
		// also drops three of num 1, four of num 5 and one of num 6.
		GSStandIn.SetReply("forgotten_dungeon_sweep", Won(Dungeon(6, 5, JsNow, 3), 150, 4, "{\"num\":1,\"count\":3},{\"num\":5,\"count\":4},{\"num\":6,\"count\":1}"));
		Program.Execute("ForgottenDungeonUI.OnBtnSweep");
		Engine.RunSeconds(1);
		var result = screen.resultPopup;
		// The drop slots follow num minus 1: num 1's count is in slot 0 and num 6's in slot 5,
		// while slot 4 for num 5 stays hidden.
		Assert.Equal(("Swept floors 1 to 5", "150", "4", "3", false, "1"), (result.textDescription.text, result.textGainRelicPoint.text, result.textGainPiece.text, result.textDrop[0].text, result.nodeDrop[4].activeSelf, result.textDrop[5].text));
		// Only UpStone (+3) and E_UpStone1 (+1) rise; the RelicChip count must not change.
		Assert.Equal((stones + 3, gear + 1, chips), (Count("UpStone"), Count("E_UpStone1"), Count("RelicChip")));
		Assert.Equal((150.0, 4.0, 6), ((double)Play.User.relicPointValue, (double)Play.User.relicPieceValue, (int)Play.User.forgottenDungeonInfo.currentFloorValue));
		Program.Execute("PopupForgottenDungeonSweepResult.OnBtnConfirm");

		// A new day (the last reset on this day of last month) makes the reset free again.
		Play.User.forgottenDungeonInfo.resetTime = DateTime.Now.AddMonths(-1).Ticks;
		Engine.RunFrames(1);
		Assert.Equal(Text("Ares_188"), screen.textInitFree.text);
		// The free reset returns the player to floor 1 with a reset count of 0. The label then
		// shows 3/3 and the price of 50 on a second line, because the next reset will be paid.
		GSStandIn.SetReply("forgotten_dungeon_reset", "{\"dungeonInfo\":" + Dungeon(1, 5, JsNow, 0) + ",\"cash\":300}");
		Program.Execute("ForgottenDungeonUI.OnBtnReset");
		Engine.RunFrames(2);
		Assert.Equal(1, (int)Play.User.forgottenDungeonInfo.currentFloorValue);
		Assert.Equal(Text("Ares_210") + " 3/3\n    50", screen.textInitFree.text);
		// The second reset is a paid one: the reply raises the reset count to 1 and sets cash to
		// 250, which is 300 minus the price of 50.
		GSStandIn.SetReply("forgotten_dungeon_reset", "{\"dungeonInfo\":" + Dungeon(1, 5, JsNow, 1) + ",\"cash\":250}");
		Program.Execute("ForgottenDungeonUI.OnBtnReset");
		Engine.RunFrames(2);
		Assert.Equal((2, 250), (Play.Sent("forgotten_dungeon_reset").Count, (int)Play.User.cashValue));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DungeonLocksLimitsAndAServerError()
	{
		// The dungeon here is on floor 101 past a best floor of 100, with three paid resets used,
		// and the player is not VIP.
		SignIn(20, u => u.forgottenDungeonInfo = JsonUtility.FromJson<ForgottenDungeonInfo>(Dungeon(101, 100, JsNow, 3)));
		Program.Execute("BattleUI.ShowForgottenDungeon");
		Program.Execute("ForgottenDungeonUI.OnBtnChallenge"); // floor 100 is the last
		Assert.Equal(Text("Ares_252"), Toast);
		Assert.False(Play.Find<BattleManager>().IsForgottenDungeon());
		// A non-VIP player is refused the sweep before any floor check is made.
		Program.Execute("ForgottenDungeonUI.OnBtnSweep");
		Assert.Equal(Text("Ares_191"), Toast);
		Play.User.vip = true;
		Program.Execute("ForgottenDungeonUI.OnBtnSweep"); // nothing below the best floor
		Assert.Equal(Text("Ares_212"), Toast);
		Program.Execute("ForgottenDungeonUI.OnBtnReset"); // three paid resets used today
		Assert.Equal(Text("Ares_244"), Toast);
		// A reset count of 2 leaves one paid reset, but 49 cash is below its price.
		Play.User.forgottenDungeonInfo.resetCountValue = 2;
		Play.User.cashValue = 49;
		// The toast is cleared first, so the next check proves the same message was shown again
		// and is not left over.
		Play.Find<BattleManager>()._battleUI.toast.textString.text = "";
		Program.Execute("ForgottenDungeonUI.OnBtnReset"); // LostResetPrice is 50
		Assert.Equal(Text("Ares_244"), Toast);
		// None of the refused taps sent a request.
		Assert.Empty(Play.Sent("forgotten_dungeon_sweep").Concat(Play.Sent("forgotten_dungeon_reset")));

		// On floor 1 the sweep passes the local checks and is sent. The queued error makes the
		// server answer with code 2.
		Play.User.forgottenDungeonInfo.currentFloorValue = 1;
		GSStandIn.SetError("forgotten_dungeon_sweep", "{\"error\":\"2\"}"); // CODE_NOT_ENOUGH_CASH
		Program.Execute("ForgottenDungeonUI.OnBtnSweep");
		Engine.RunFrames(2);
		Assert.Equal(Text("Ares_89"), Toast);
		Program.Execute("ForgottenDungeonUI.OnBtnSweep"); // the error freed the screen for the next tap
		// The second tap was sent as well, which shows the failed request did not leave the screen
		// waiting.
		Assert.Equal(2, Play.Sent("forgotten_dungeon_sweep").Count);
	}

	/// <summary>A next_wave reply that finds the side-dungeon boss dbnum.</summary>
	static void FindOnNextWave(int dbnum) => GSStandIn.SetReply("next_wave", r => GSReply.Data(JsonUtility.ToJson(new ResponseNextWave { currentStage = 1, currentWave = 2, maxStage = 25, gainGold = "10",
		acquireMagi = "0", modeLevel = Play.User.modeLevel, modeStage = Play.User.modeStage, findBifSlaveIndex = dbnum, bifInfo = JsonUtility.FromJson<BifInfo>(Bif(dbnum, 1, 0, JsNow)) })));

	[Fact]
	public void NextWaveFindsASideBossChallengedAndCleared()
	{
		var battle = SignIn(25);
		var find = battle._battleUI.bifFindPopup;
		FindOnNextWave(1);
		// The next_wave reply names boss 1 as found; the wait allows 3600 frames, one minute of
		// game time.
		Assert.True(Engine.RunUntil(() => find.gameObject.activeSelf, 60 * 60));
		Program.SetServerReplies();
		Assert.Equal("Rust Ogre appeared!", find.textTitle.text);
		Engine.RunSeconds(5);
		Assert.False(find.gameObject.activeSelf); // it closes itself

		// The boss is found a second time, and this time it is challenged from the popup.
		FindOnNextWave(1);
		Assert.True(Engine.RunUntil(() => find.gameObject.activeSelf, 60 * 60));
		Program.SetServerReplies();
		Program.Execute("PopupFindBifSlave.OnBtnChallenge");
		Assert.False(find.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.BattleBifBoss, 600));
		Assert.Equal(Text("Bif_1"), battle._battleUI._stageInfoUI.textStage.text);
		int stones = Count("UpStone");
		// The clear reply marks boss 1 as cleared once. It drops three of num 1 and gives one
		// piece of equipment with num 1 and id 77.
		GSStandIn.SetReply("bif_slave_clear", "{\"bifInfo\":" + Bif(1, 1, 1, JsNow) + ",\"dropList\":[{\"num\":1,\"count\":3}],\"equipList\":[{\"num\":1,\"id\":77}]}");
		var won = battle._battleUI.bifResultPopup;
		Assert.True(Engine.RunUntil(() => won.gameObject.activeSelf, 60 * 120));

		// slave_index is sent as a long holding the boss dbnum.
		Assert.Equal((1L, "Rust Ogre defeated!"), (Play.Sent("bif_slave_clear").Single().Attributes["slave_index"], won.textTitle.text));
		Assert.Contains(Play.User.equipmentList, e => e.id == 77 && e.dbnumValue == 1);
		Engine.RunFrames(10);
		Assert.Equal(stones + 3, Count("UpStone"));
		Program.Execute("PopupBifAriaResult.OnBtnStage");
		// Leaving the result popup returns the battle to the normal stage state.
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SideDungeonScreenLockListsFoundBossesAndTheDaysReset()
	{
		// With a best stage of 24 the side dungeon stays locked: its limit node is shown and a
		// toast explains why.
		SignIn(24);
		Program.Execute("BattleUI.OnBtnChallenge");
		Program.Execute("BifariaItem.OnBtn");
		Assert.True(Play.Find<BifariaItem>().nodeLimit.activeSelf);
		Assert.Equal(Text("Ares_319"), Toast);

		// SignIn boots the game again, this time with a best stage of 25 and boss 1 already found
		// once and not cleared.
		var battle = SignIn(25, u => u.bifInfo = JsonUtility.FromJson<BifInfo>(Bif(1, 1, 0, JsNow)));
		FindOnNextWave(2);
		Assert.True(Engine.RunUntil(() => battle._battleUI.bifFindPopup.gameObject.activeSelf, 60 * 60));
		Program.SetServerReplies();
		// The find of boss 2 is cancelled, so neither the popup nor a side-boss battle remains.
		Program.Execute("PopupFindBifSlave.OnBtnCancel");
		Assert.False(battle._battleUI.bifFindPopup.gameObject.activeSelf || battle.IsBifSlave());

		Program.Execute("BattleUI.OnBtnChallenge");
		Program.Execute("BifariaItem.OnBtn");
		var rows = battle._battleUI.bifAriaUI.slaveList;
		Assert.Equal(("3/3", false, "2/2", true), (rows[0].textChallengeCount.text, rows[0].btnChallenge.interactable, rows[1].textChallengeCount.text, rows[1].btnChallenge.interactable));

		// A new day (the last reset on this day of last month): the server's list replaces the day's finds.
		GSStandIn.SetReply("bif_slave_reset", "{\"bifInfo\":" + Bif(1, 1, 0, JsNow) + "}");
		Play.User.bifInfo.resetTimeValue = DateTime.Now.AddMonths(-1).Ticks;
		Engine.RunFrames(2);
		// The outdated reset time makes the game send exactly one reset request without a tap.
		Assert.Single(Play.Sent("bif_slave_reset"));
		// After the reset only the server's list is left, so row 0 is open and row 1, the
		// cancelled find, is closed.
		Assert.Equal((true, false), (rows[0].btnChallenge.interactable, rows[1].btnChallenge.interactable));

		// A challenge from the list starts the same boss battle as one started from the find
		// popup.
		Program.Execute("BifAriaSlaveItem.OnBtnChallenge");
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.BattleBifBoss, 600));
		Assert.Equal(Text("Bif_1"), battle._battleUI._stageInfoUI.textStage.text);
		Assert.Empty(Engine.Exceptions);
	}
}
