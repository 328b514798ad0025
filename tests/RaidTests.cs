/*
 * Tests the raid screen and stones. It covers finding raids and revealing the second boss slot,
 * fighting and clearing a raid for a stone, the stage lock, the daily count and paid resets,
 * collecting magi from slotted stones, inventory expansion and slot upgrades, the clock running
 * through a pause, and the daily reset. OpenRaid signs in a player with a given maxStage and
 * radar, starts the battle and opens the raid screen. Server replies carry a radarInfo built by
 * Radar, with times in JavaScript milliseconds; it replaces the local radar. Stones with slotIndex
 * -1 sit in the inventory, and those with an index are in that slot.
 */
using System;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Raids and stones: find, reveal, challenge, clear, the stones' magi, and the day's reset.</summary>
public class RaidTests
{
	/// <summary>
	/// A stone is 3600 magi over 3600 s. A startTime in the past makes it count as that many
	/// seconds into collecting.
	/// </summary>
	static StoneInfo Stone(int slot, long start = 0) => new StoneInfo { stoneDBNum = 1, count = 3600, currentCount = 3600, slotIndex = slot, startTime = start };

	/// <summary>A radar as the server sends it: times in JavaScript milliseconds, the day's reset now.</summary>
	static string Radar(Action<RadarInfo> change)
	{
		// Setting raidCountResetTime to now means the day is not over, so a reply built with Radar
		// never starts a daily reset.
		var radar = new RadarInfo { raidCountResetTime = JsNow };
		change(radar);
		// Returns only the "radarInfo": member, so callers can wrap it in braces alone or add
		// other members.
		return "\"radarInfo\":" + JsonUtility.ToJson(radar);
	}

	/// <summary>Signs in a player who reached maxStage, with the radar changed as given, and opens the raid screen.</summary>
	static BattleManager OpenRaid(int maxStage, Action<RadarInfo> radar = null)
	{
		Program.Boot();
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u =>
		{
			u.nickName = "P"; u.tutorialIndex = int.MaxValue; u.radarInfo.raidCountResetTime = JsNow;
			// maxStage is a private field of UserData and is set by reflection. It decides the
			// raid lock (15 opens, 14 does not).
			typeof(UserData).GetField("maxStage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(u, maxStage);
			radar?.Invoke(u.radarInfo);
		}));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		Program.Execute("BattleUI.OnBtnChallenge");
		// The raid is only entered when its button is enabled. A locked player stays on the raid
		// list for the lock asserts.
		if (Play.Find<RaidItem>().btnEnter.interactable) Program.Execute("RaidItem.OnBtnEnter");
		return Play.Find<BattleManager>();
	}

	[Fact]
	public void RaidFindRevealChallengeAndClearWinAStone()
	{
		var battle = OpenRaid(15);
		var raid = Play.Find<RaidUI>();
		Engine.RunFrames(60);
		// With raidStartTime unset there is no search, so waiting a second sends no
		// raid_update_list.
		Assert.Empty(Play.Sent("raid_update_list")); // no search running: nothing to reveal
		Assert.EndsWith("3/3", raid.textRaidStart.text);

		// The search started 55 s ago and uses one of three raids: 3/3 becomes 2/3.
		GSStandIn.SetReply("raid_find", "{\"cash\":300,\"time\":" + JsNow + "," + Radar(r => { r.raidCount = 1; r.raidStartTime = JsNow - 55000; r.raidBoss[0] = 1; }) + "}");
		Program.Execute("RaidUI.OnBtnRaidStart");
		Engine.RunFrames(2);
		Assert.EndsWith("2/3", raid.textRaidStart.text);
		Assert.True(raid.findList[0].nodeBoss.activeSelf);
		// Only the first slot's boss is known, so the second slot shows as disabled.
		Assert.True(raid.findList[1].nodeDisable.activeSelf);

		// The second slot shows after RaidBossTime2 (60 s): the server is asked and its boss shown.
		GSStandIn.SetReply("raid_update_list", "{" + Radar(r => { r.raidCount = 1; r.raidStartTime = JsNow - 55000; r.raidBoss[0] = 1; r.raidBoss[1] = 2; }) + "}");
		// At 58 s nothing is asked. At 61 s the 60 s mark has passed and exactly one update is
		// sent.
		Engine.RunSeconds(3);
		Assert.Empty(Play.Sent("raid_update_list"));
		Engine.RunSeconds(3);
		Assert.Single(Play.Sent("raid_update_list"));
		Assert.True(raid.findList[1].nodeBoss.activeSelf);

		Program.Execute("RaidUI.OnRaidBossSelected 0");
		Program.Execute("RaidUI.OnBtnChallenge");
		Assert.False(raid.gameObject.activeSelf);
		// The raid fight has started once the state is BattleRaid and some damage has been
		// counted, within 600 frames.
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.BattleRaid && Play.Find<RaidCharacterListItem>().damage > 0, 600));
		Assert.Equal(Text("Raid_1"), battle._battleUI._stageInfoUI.textStage.text); // the first boss's name
		// The clear reply is set during the fight. It arrives when the raid ends, which may take
		// up to 120 seconds of frames.
		GSStandIn.SetReply("raid_clear", "{" + Radar(r => { r.raidCount = 1; r.raidBoss[0] = 1; r.raidClear[0] = true; r.stoneInventory.Add(Stone(-1)); })
			+ ",\"stoneInfo\":" + JsonUtility.ToJson(Stone(-1)) + ",\"dropList\":[{\"num\":1,\"count\":2}]}");
		Assert.True(Engine.RunUntil(() => battle._battleUI.raidResultPopup.gameObject.activeSelf, 60 * 120));

		// The clear reports raidIndex 0, the slot chosen by OnRaidBossSelected 0.
		Assert.Equal(0L, Play.Sent("raid_clear").Single().Attributes["raidIndex"]);
		// The result shows the stone's 3600 magi as "3,600", and the stone lands in the inventory.
		Assert.Equal("3,600", battle._battleUI.raidResultPopup.textStoneCount.text);
		Assert.Single(Play.User.radarInfo.stoneInventory);
		Program.Execute("PopupRaidResult.OnBtnStage");
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
		Assert.False(battle.IsBossRaid());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RaidLocksLimitsAndPaidResets()
	{
		OpenRaid(14);
		Assert.False(Play.Find<RaidItem>().btnEnter.interactable);
		Assert.True(Play.Find<RaidItem>().nodeLimit.activeSelf);

		// All three raids are used and ten unslotted stones are held, so the raid charge shows 50.
		OpenRaid(15, r => { r.raidCount = 3; for (int i = 0; i < 10; i++) r.stoneInventory.Add(Stone(-1)); r.raidBoss[0] = 1; });
		var raid = Play.Find<RaidUI>();
		// The next search costs 50 rubies.
		Assert.Equal("50", raid.textRaidCharge.text);
		Program.Execute("RaidUI.OnRaidBossSelected 0");
		Program.Execute("RaidUI.OnBtnChallenge"); // ten stones fill the inventory
		Assert.Equal(Text("Ares_55"), Toast);
		Assert.False(Play.Find<BattleManager>().IsBossRaid());

		// The paid search reply sets cash to 250 (300 - 50) and raidCount to 0, so the count reads
		// 3/3 again.
		GSStandIn.SetReply("raid_find", "{\"cash\":250,\"time\":" + JsNow + "," + Radar(r => { r.raidCount = 0; r.resetCount = 1; }) + "}");
		Program.Execute("RaidUI.OnBtnRaidStart");
		Engine.RunFrames(2);
		Assert.Equal(250, (int)Play.User.cashValue);
		Assert.EndsWith("3/3", raid.textRaidStart.text);

		Play.User.radarInfo.raidCount = 3;
		// 49 rubies is one short of the 50 charge, so a toast shows and nothing is sent.
		Play.User.cashValue = 49;
		Program.Execute("RaidUI.OnBtnRaidStart");
		Assert.Equal(Text("Ares_89"), Toast);
		Play.User.cashValue = 300;
		Play.User.radarInfo.resetCount = 2;
		// With resetCount at 2 this paid search is not sent either, so raid_find stays at the one
		// earlier call.
		Program.Execute("RaidUI.OnBtnRaidStart");
		Assert.Single(Play.Sent("raid_find"));
	}

	[Fact]
	public void StonesCollectMagiFillASlotExpandAndUpgrade()
	{
		// accumulatedMagi of 40 enables the item's get button. Closing the raid screen returns to
		// the item.
		OpenRaid(15, r => { r.accumulatedMagi = 40; r.stoneInventory.Add(Stone(-1)); });
		Program.Execute("RaidUI.OnBtnClose");
		GSStandIn.SetReply("stone_get", "{" + Radar(r => r.stoneInventory.Add(Stone(-1))) + ",\"magi\":\"40\",\"totalAcquireMagi\":\"40\"}");
		Program.Execute("RaidItem.OnBtnGet");
		Engine.RunFrames(2);
		// The 40 magi collected become the user's magi and are reported as a leaderboard score.
		Assert.Equal(40, (double)Play.User.magi);
		Assert.Contains(40L, GooglePlayStandIn.ReportedScores);
		// After the collection the get button stays disabled until more magi has built up.
		Assert.False(Play.Find<RaidItem>().btnGet.interactable);

		Program.Execute("RaidItem.OnBtnEnter");
		Program.Execute("RaidUI.OnBtnManageStone");
		var stones = Play.Find<StoneManagementUI>();
		Assert.Equal("1/10 +", stones.textStoneInventoryCount.text);
		Program.Execute("StoneItem.OnSelect");
		// The stone goes into slot 0 with its start 100 s in the past, so it has 100 of its 3600
		// magi.
		GSStandIn.SetReply("stone_add", "{" + Radar(r => r.stoneInventory.Add(Stone(0, JsNow - 100000))) + ",\"accumulatedMagi\":\"0\",\"time\":" + JsNow + "}");
		Program.Execute("StoneManagementUI.OnBtnAdd");
		Engine.RunFrames(2);
		Assert.Equal(0L, Play.Sent("stone_add").Single().Attributes["stoneIndex"]);
		Assert.True(stones.pipe[0].activeSelf);
		Assert.Equal("100", stones.textMagi.text); // 3600 magi over StoneTime 3600 s: one a second, 100 s in

		Program.Execute("StoneManagementUI.OnBtnExpand");
		// Expanding the inventory costs 100 rubies. The reply's cash of 200 is 300 - 100.
		Assert.Equal("100", stones.textStoneInventoryCost.text);
		GSStandIn.SetReply("stone_inventory_expand", "{\"cash\":200," + Radar(r => { r.stoneInventoryCapacity = 15; r.stoneInventory.Add(Stone(0, JsNow - 100000)); }) + "}");
		Program.Execute("StoneManagementUI.OnBtnExpandConfirm");
		Engine.RunFrames(2);
		// The slotted stone has left the inventory, and the capacity is now 15: 0/15.
		Assert.Equal("0/15 +", stones.textStoneInventoryCount.text);
		Assert.False(stones.nodeInventoryExpand.activeSelf);

		Program.Execute("StoneManagementUI.OnBtnUpgradeSlot");
		// Upgrading slot 0 costs 50 now and 100 at Lv1. The reply's cash is 200 - 50 = 150.
		Assert.Equal("50", stones.textCash[0].text);
		Assert.False(stones.btnSlotUpgrade[1].interactable); // StoneSlot2Stage is 20
		GSStandIn.SetReply("stone_slot_upgrade", "{\"cash\":150," + Radar(r => { r.stoneInventoryCapacity = 15; r.stoneSlotLevel[0] = 1; }) + "}");
		Program.Execute("StoneManagementUI.OnBtnUpgradeSlot 0");
		Engine.RunFrames(2);
		Assert.Equal(0L, Play.Sent("stone_slot_upgrade").Single().Attributes["slotIndex"]);
		Assert.Equal(150, (int)Play.User.cashValue);
		Assert.Equal("Lv1", stones.textUpgradeLevel[0].text);
		Assert.Equal("100", stones.textCash[0].text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StoneSlotLocksCostsAndServerErrors()
	{
		// Capacity is already 30, and slot 0 holds a stone, so the second stone has no slot it may
		// enter.
		OpenRaid(15, r => { r.stoneInventoryCapacity = 30; r.stoneInventory.Add(Stone(0, JsNow)); r.stoneInventory.Add(Stone(-1)); });
		Program.Execute("RaidUI.OnBtnManageStone");
		var stones = Play.Find<StoneManagementUI>();
		Program.Execute("StoneItem.OnSelect");
		Program.Execute("StoneManagementUI.OnBtnAdd"); // slot 1 is busy, slot 2 needs stage 20
		Assert.Equal(Text("Ares_45"), Toast);
		Program.Execute("StoneManagementUI.OnBtnExpand"); // 30 is the most
		Assert.False(stones.nodeInventoryExpand.activeSelf);
		// 49 rubies is below the 50 slot upgrade, so no request goes out.
		Play.User.cashValue = 49;
		Program.Execute("StoneManagementUI.OnBtnUpgradeSlot 0");
		Assert.Equal(Text("Ares_89"), Toast);
		Assert.Empty(Play.Sent("stone_add").Concat(Play.Sent("stone_slot_upgrade")));

		// The toast text is cleared so the next assert proves the error reply showed it again.
		Play.Find<BattleManager>()._battleUI.toast.textString.text = "";
		Play.User.cashValue = 300;
		// Stage 20 opens slot 2, so the add is now sent and the server's error decides the
		// outcome.
		Play.User.maxStageValue = 20;
		GSStandIn.SetError("stone_add", "{\"error\":\"14\"}"); // CODE_STONE_SLOT_FULL
		Program.Execute("StoneManagementUI.OnBtnAdd");
		Engine.RunFrames(2);
		Assert.Equal(Text("Ares_45"), Toast);
		// After the error the stone stays in the inventory.
		Assert.Equal(-1, Play.User.radarInfo.stoneInventory[1].slotIndex);
		Program.Execute("StoneManagementUI.OnBtnAdd"); // the error freed the screen for the next tap
		Assert.Equal(2, Play.Sent("stone_add").Count);
	}

	[Fact]
	public void TheClockRunsOnAfterAPauseAndARestartBeforeTheRaidAnswerAsksAgain()
	{
		OpenRaid(15);
		Engine.RunFrames(90);
		DateTime clock = TimeManager.Instance.GetTime();
		// Time.timeScale is set from outside, as a pause would set it, and later put back.
		Time.timeScale = 0; // paused from outside the game
		Engine.RunFrames(30);
		Time.timeScale = 1;
		Engine.RunFrames(60);
		// 90 frames pass after the reading, 30 of them paused, and the clock still moves about 1.5
		// s. It does not stop while timeScale is 0.
		Assert.InRange((TimeManager.Instance.GetTime() - clock).TotalSeconds, 1.4, 1.6);

		// A new day; the player restarts (a language change) in the frame its request goes out.
		long lastMonth = DateTimeOffset.Now.AddMonths(-1).ToUnixTimeMilliseconds();
		// The next sign-in again brings last month's reset time, so the new day is seen again
		// after the restart.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u => { u.nickName = "P"; u.tutorialIndex = int.MaxValue; u.radarInfo.raidCountResetTime = lastMonth; }));
		GSStandIn.SetReply("raid_update_list", "{" + Radar(r => { }) + "}");
		Program.Execute("BattleUI.OnBtnOption");
		// The local reset time is set to last month just before the restart, so the reset request
		// and the restart fall in the same frame.
		Play.User.radarInfo.raidCountResetTime = TimeSupport.ConvertJSTimeToUnity(lastMonth);
		Program.Execute("OptionUI.OnBtnRestartConfirm");
		// The first request went out before the scene changed.
		Assert.Single(Play.Sent("raid_update_list"));
		Assert.Equal("TitleSceneGameSpark", Play.Scene);
		Program.Execute("TitleUI.OnBtnStart");
		// After the new sign-in the reset is asked for again. Its reply, with a reset time of now,
		// sets raidCount to 0.
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Sent("raid_update_list").Count == 2, 3000));
		Engine.RunFrames(2);
		Assert.Equal(0, Play.User.radarInfo.raidCount);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ANewServerDayBringsBackTheDaysRaids()
	{
		// The last reset on this day's number of last month is another day.
		OpenRaid(15, r => { r.raidCount = 3; r.raidCountResetTime = DateTimeOffset.Now.AddMonths(-1).ToUnixTimeMilliseconds(); });
		// A reset time a month old starts one raid_update_list within 300 frames.
		Assert.True(Engine.RunUntil(() => Play.Sent("raid_update_list").Count == 1, 300));
		Engine.RunFrames(2);
		Assert.Equal(0, Play.User.radarInfo.raidCount);
		Assert.EndsWith("3/3", Play.Find<RaidUI>().textRaidStart.text);
		Engine.RunFrames(300);
		// The reply's reset time of now ends the day check: 300 more frames send no second
		// request.
		Assert.Single(Play.Sent("raid_update_list"));
		Assert.Empty(Engine.Exceptions);
	}
}
