/*
 * Exercises the battle-scene features: the story, the tutorial, chat, achievements, the death and
 * town views, the world map, server messages, error codes and daily resets. Every test starts
 * through SignIn, which boots, answers the sign-in with a named player whose tutorial is done and
 * whose maxStage is 1, applies the test's change, queues any extra replies and waits for the
 * battle. The static import of Play lets tests use Text and Toast unqualified. Error replies are
 * queued per event key on GSStandIn, and the tests read what each request sent through Play.Sent.
 */
using System;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static Play;

public class StoryTests
{
	/// <summary>
	/// The field is looked up by name among UserData's non-public instance fields and given an int,
	/// so only private int fields such as maxStage and currentStage can be set this way.
	/// </summary>
	static void Set(UserData u, string field, int value) => typeof(UserData).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(u, value);
	/// <summary>
	/// The test's change runs last, so it can override any of these defaults, for example maxStage
	/// 0 or tutorialIndex 0.
	/// </summary>
	static GSReply Player(Action<UserData> change) => Program.SignInReply(u => { u.nickName = "P"; u.tutorialIndex = int.MaxValue; Set(u, "maxStage", 1); change(u); });

	/// <summary>A named player (tutorial done, past the first story), changed as given, signs in with these replies and plays until the condition.</summary>
	static BattleManager SignIn(Action<UserData> change, Func<BattleManager, bool> until = null, params (string key, string json)[] replies)
	{
		Program.Boot();
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Player(change));
		// Each extra reply is raw JSON queued under its event key before the start tap sends
		// anything.
		foreach (var (key, json) in replies) GSStandIn.SetReply(key, json);
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		// With no condition given, the wait ends once the battle manager is in the Battle state.
		until ??= b => b.state == BattleState.Battle;
		// Up to 3000 frames are allowed, and the battle scene must be active before the condition
		// is asked.
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && until(Play.Find<BattleManager>()), 3000));
		return Play.Find<BattleManager>();
	}

	[Fact]
	public void NewPlayerSeesTheStoryThenTheBattle()
	{
		// maxStage 0 marks a player who has not seen the first story, and the wait ends as soon as
		// the story UI is shown.
		var battle = SignIn(u => Set(u, "maxStage", 0), b => b._battleUI.storyUI.gameObject.activeSelf);
		var story = battle._battleUI.storyUI;
		Assert.Equal(Text("Story_1"), story.textStory.text);
		Assert.Equal(new[] { true, false, false }, story.imageList.Select(i => i.activeSelf)); // the first entry's picture
		// scenario_complete is reported once, as soon as the story opens.
		Assert.Single(Play.Sent("scenario_complete"));
		Engine.RunFrames(270); // 1 s in, 3 s held, then half the fade out
		// An alpha strictly between 0.01 and 0.99 shows that the first entry is fading out.
		Assert.InRange(story.canvasGroup.alpha, 0.01f, 0.99f);
		// A tap moves to the next entry at once.
		Program.Execute("StoryUI.OnBtn");
		Assert.Equal(Text("Story_2"), story.textStory.text);
		Engine.RunFrames(240); // the tap did not take the next entry's hold
		Assert.Equal(Text("Story_2"), story.textStory.text);
		// With no tap, the third entry comes on its own within 600 frames.
		Assert.True(Engine.RunUntil(() => story.textStory.text == Text("Story_3"), 600)); // its timer moves on by itself
		// A tap on the last entry closes the story, and the battle follows within 300 frames.
		Program.Execute("StoryUI.OnBtn");
		Assert.False(story.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 300));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StoryPlaysOnlyOnTheFirstVisitToItsStage()
	{
		foreach (var max in new[] { 10, 20 })
		{
			// The player sits on stage 10, wave 5, so the battle soon moves to stage 11; the only
			// difference between the two rounds is maxStage, 10 or 20.
			var story = SignIn(u => { Set(u, "currentStage", 10); u.currentWave = 5; Set(u, "maxStage", max); })._battleUI.storyUI;
			// The limit is 60 * 120 frames for the wave and the stage to be cleared.
			Assert.True(Engine.RunUntil(() => Play.User.currentStageValue == 11, 60 * 120));
			Engine.RunFrames(2);
			// With maxStage 10, stage 11 is a first visit and shows Story_4; with 20 it was
			// visited before and no story shows.
			Assert.Equal(max == 10 ? Text("Story_4") : "", story.gameObject.activeSelf ? story.textStory.text : "");
			// Neither round reports scenario_complete.
			Assert.Empty(Play.Sent("scenario_complete"));
		}
	}

	[Fact]
	public void TutorialStepsRunToTheBattle()
	{
		// tutorialIndex 0 starts the tutorial, and the gatcha_character reply gives the step 2
		// draw a grade 1 hero with id 4.
		var battle = SignIn(u => u.tutorialIndex = 0, b => b.state == BattleState.Tutorial,
			("gatcha_character", "{\"Result\":[{\"id\":4,\"dbNum\":4,\"grade\":1,\"activeSkill\":1}],\"gambleExp\":1,\"gambleLevel\":1}"));
		var tutorial = battle._battleUI.tutorialManager;
		var info = battle._battleUI.characterInfoUI;
		// Each of the 18 steps waits for its own description, lets it finish typing, then gives
		// the input that step wants: a long press at step 12, a background tap at steps 3, 4, 5,
		// 6, 13 and 15, the button otherwise.
		for (int step = 1; step <= 18; step++)
		{
			Assert.Equal(step, Play.User.tutorialIndex);
			Assert.True(Engine.RunUntil(() => tutorial.textDescription.text == MonoSingleton<DataManager>.Instance.GetTutorialData(step).desription, 600));
			Engine.RunFrames(2); // typed out
			Program.Execute("TutorialManager." + (step == 12 ? "LongPress" : new[] { 3, 4, 5, 6, 13, 15 }.Contains(step) ? "OnBtnBG" : "OnBtn"));
			Engine.RunFrames(2);
			if (step == 2) Assert.Single(Play.Sent("gatcha_character"));
			if (step == 14) Assert.True(info.gameObject.activeSelf);
			if (step == 16) Assert.True(info.upgradeUI.gameObject.activeInHierarchy);
			if (step == 17) Assert.True(info.promotionUI.gameObject.activeInHierarchy);
		}
		Assert.False(tutorial.gameObject.activeSelf || info.gameObject.activeSelf);
		Assert.Equal(4u, Play.User.squad[3]); // step 10 put the drawn hero into the tapped slot
		// Sixteen reports for eighteen steps: 11 and 13 never appear, so the steps that lead to
		// them send no tutorial_clear.
		Assert.Equal(new long[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 14, 15, 16, 17, 18, 19 }, Play.Sent("tutorial_clear").Select(r => (long)r.Attributes["tutorialIndex"])); // the step that comes next
		Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TutorialResumesAtStepNineIgnoresEarlyTapsAndReportsErrors()
	{
		// A player stored at step 4 resumes at step 9, as the next assertion shows.
		SignIn(u => u.tutorialIndex = 4, b => b.state == BattleState.Tutorial);
		Assert.Equal(9, Play.User.tutorialIndex);
		Program.Execute("TutorialManager.OnBtn"); // the line is still being typed
		Assert.Equal(9, Play.User.tutorialIndex);
		// Three seconds let the line finish typing so the next tap counts.
		Engine.RunSeconds(3);
		// The tutorial_clear request fails with code 2, yet the step still moves to 10 on the
		// device and the error shows as a toast.
		GSStandIn.SetError("tutorial_clear", "{\"error\":\"2\"}");
		Program.Execute("TutorialManager.OnBtn");
		Engine.RunFrames(2);
		Assert.Equal((10, Text("Ares_89")), (Play.User.tutorialIndex, Toast));
	}

	[Fact]
	public void ChatListsSendsAndShowsTeamMessages()
	{
		// The reply lists the messages newest first; the chat shows them oldest first, each
		// starting with a line break.
		var chat = SignIn(u => { }, null, ("ListTeamChatRequest", "{\"messages\":[{\"message\":\"B : newer\"},{\"message\":\"A : older\"}]}"))._battleUI.chatUI;
		Assert.Equal("GLOBAL_CHAT", Play.Sent("ListTeamChatRequest").Single().Attributes["teamId"]);
		Assert.Equal("\nA : older\nB : newer", chat.textChat.text);
		Program.Execute("ChatUI.OnEnterChat"); // nothing typed: nothing sent
		chat.textInput.text = "hello";
		// The sent message is prefixed with the nickname "P : ", goes to GLOBAL_CHAT and the input
		// box is emptied.
		Program.Execute("ChatUI.OnEditEnd hello");
		var sent = Play.Sent("SendTeamChatMessageRequest").Single();
		Assert.Equal(("P : hello", "GLOBAL_CHAT", ""), (sent.Attributes["message"], sent.Attributes["teamId"], chat.textInput.text));
		// The "chat" command feeds an incoming message, which is appended to the log and shown in
		// the one-line view.
		Program.Execute("chat C : hi");
		Engine.RunFrames(1);
		Assert.Equal(("C : hi", "\nA : older\nB : newer\nC : hi"), (chat.textChatOneLine.text, chat.textChat.text));
		Program.Execute("ChatUI.OnBtnLarge");
		Assert.True(chat.nodeLarge.activeSelf && !chat.nodeSmall.activeSelf);
		Program.Execute("ChatUI.OnBtnSmall");
		Assert.True(chat.nodeSmall.activeSelf && !chat.nodeLarge.activeSelf);
	}

	[Fact]
	public void AchievementNoticeListAndClaimFollowTheTargets()
	{
		// maxStage 10 meets the first achievement's target of 10, so the notice dot shows at once.
		var ui = SignIn(u => Set(u, "maxStage", 10))._battleUI;
		Assert.True(ui.imageAchievementNotice.gameObject.activeSelf);
		Program.Execute("BattleUI.OnBtnAchievement");
		var list = ui.achievementUI;
		Assert.Equal((Text("Ach_1") + " Lv.1", "10/10", true), (list.textName[0].text, list.textProgress[0].text, list.nodeComplete[0].activeSelf));
		Assert.Equal(("1/50", false), (list.textProgress[1].text, list.nodeComplete[1].activeSelf));
		// The ruby is read before any claim so the reward can be measured.
		int ruby = Play.User.cashValue;

		// A row not done sends nothing; an error reply reaches HandleErrorCode and changes nothing.
		Play.Tap("AchievementUI.OnBtnReward 1");
		Assert.Empty(Play.Sent("achievement_reward_get"));
		GSStandIn.SetError("achievement_reward_get", "{\"error\":\"2\"}");
		Play.Tap("AchievementUI.OnBtnReward 0");
		Assert.Equal(("Not enough resources.", 1, ruby), (Play.Toast, Play.User.achievementLevel[0], (int)Play.User.cashValue));

		// The claim: the reward popup credits the 10 ruby once; the next level needs 10 more stages.
		Program.SetServerReplies();
		Play.Tap("AchievementUI.OnBtnReward 0");
		// The claim sends row index 0, raises the achievement to level 2 and adds 10 ruby.
		Assert.Equal((0L, 2, ruby + 10), ((long)Play.Sent("achievement_reward_get").Last().Attributes["index"], Play.User.achievementLevel[0], (int)Play.User.cashValue));
		// After the claim the popup shows 10 and the row needs 20 stages, so the notice dot goes
		// away.
		Assert.Equal(("10", "10/20", false), (ui.rewardReceivePopup.textCouponRewardCount.text, list.textProgress[0].text, list.nodeComplete[0].activeSelf));
		Assert.False(ui.imageAchievementNotice.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DeathPopupAndTownAndBattleViews()
	{
		// Signed in with Double Speed still running: the battle runs twice as fast, the town at normal speed.
		var speed = new ShopPurchaseInfo { dbnumValue = 9, buyCountValue = 1, recentBuyTimeValue = Play.JsNow };
		// PrepareSave runs before the purchase is added so it travels in the sign-in reply.
		speed.PrepareSave();
		var dead = SignIn(u => u.shopPurchaseInfo.Add(speed))._battleUI._popupDead;
		// With the speed purchase still running, the battle runs at a time scale of 2.
		Assert.Equal(2f, Time.timeScale);
		var game = Play.Find<GameManager>();
		Program.Execute("BattleUI.ShowPopupDead");
		// ShowPopupDead opens on the death view; DeadRevival swaps it for the revival view, and
		// RevivalConfirm closes the popup.
		Assert.True(dead.nodeDead.activeSelf && !dead.nodeRevival.activeSelf);
		Program.Execute("PopupDead.DeadRevival");
		Assert.True(dead.nodeRevival.activeSelf && !dead.nodeDead.activeSelf);
		Program.Execute("PopupDead.RevivalConfirm");
		Assert.False(dead.gameObject.activeSelf);
		game.nodeTownScene.transform.Find("PopupToLastField").gameObject.SetActive(true); // the town's button opens it
		Program.Execute("PopupToLastField.OnBtnConfirm"); // from the town the scene opened in, back to the battle
		Assert.True(game.nodeBattleScene.activeSelf && game.battleCanvas.gameObject.activeSelf && !game.nodeTownScene.activeSelf);
		Program.Execute("BattleUI.ShowPopupDead");
		Assert.True(dead.nodeDead.activeSelf); // on the death view again
		Program.Execute("PopupDead.DeadConfirm");
		// DeadConfirm leaves the battle for the town, showing only the town node and canvas.
		Assert.True(game.nodeTownScene.activeSelf && game.townCanvas.gameObject.activeSelf && !game.nodeBattleScene.activeSelf && !game.battleCanvas.gameObject.activeSelf);
		// The town runs at a time scale of 1 even while the speed purchase lasts.
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WorldMapZonesEntranceAndTheWayBack()
	{
		SignIn(u => { u.SetStageInfo(1, 5); u.GetStageInfo(1).bossKillTime = DateTime.Now.AddSeconds(-290).Ticks; }); // BossRegen 300: 10 s left
		Play.Find<GameManager>().nodeTownScene.transform.Find("PopupToLastField").gameObject.SetActive(true); // the town's button opens it
		var last = Play.Find<PopupToLastField>();
		var zones = Engine.FindAll(typeof(ZoneUI)).Cast<ZoneUI>().ToList();
		var zone = Play.Find<RegionUI>()._zoneInfoUI;
		(string, bool, int) Shown() => (zone.textGagePercent.text, zone.btnReceiveReward.interactable, zone.dropList.Count(d => d.gameObject.activeSelf));
		// While the boss is regenerating, the way back to the last field and the first zone are
		// closed, and the second zone is open.
		Assert.Equal((false, false, true), (last.btnConfirm.interactable, zones[0]._btnZone.interactable, zones[1]._btnZone.interactable));
		Program.Execute("RegionUI.OnClickZone 1");
		// The first zone shows 100% with its reward claimable and three drops.
		Assert.Equal(("100%", true, 3), Shown());
		Program.Execute("ZoneInfoUI.OnBtnReceive");
		Assert.True(Play.User.GetStageInfo(1).receiveReward && !zone.btnReceiveReward.interactable);
		Program.Execute("ZoneInfoUI.OnBtnEntrance"); // in the battle view it only closes
		// From the battle view, entering only closes the zone info and keeps the stage at 1.
		Assert.Equal((false, 1), (zone.gameObject.activeSelf, (int)Play.User.currentStageValue));

		// After 11 seconds the 10 seconds left have passed, so bossKillTime is cleared to 0 and
		// both buttons open.
		Engine.RunSeconds(11);
		Assert.Equal((true, 0L, true), (last.btnConfirm.interactable, Play.User.GetStageInfo(1).bossKillTime, zones[0]._btnZone.interactable));
		Program.Execute("BattleUI.ShowPopupDead");
		Program.Execute("PopupDead.RevivalTown");
		Program.Execute("RegionUI.OnClickZone 2");
		// The second zone shows 20%, no claimable reward and two drops.
		Assert.Equal(("20%", false, 2), Shown());
		Program.Execute("ZoneInfoUI.OnBtnEntrance");
		var game = Play.Find<GameManager>();
		// Entering from the town moves to stage 2 and switches to the battle view.
		Assert.Equal((2, true, false), ((int)Play.User.currentStageValue, game.nodeBattleScene.activeSelf, game.nodeTownScene.activeSelf));
		game.ChangeScene(EScene.Town);
		Program.Execute("WorldmapUI.OnBtnBack");
		Assert.False(game.nodeTownScene.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ServerMessagesStopTheBattle()
	{
		var battle = SignIn(u => { });
		// Each message is fed as JSON through the "message" command, and two frames let it take
		// effect.
		void Message(string json) { Program.Execute("message " + json); Engine.RunFrames(2); }
		// A version equal to the app's opens nothing and leaves the battle running.
		Message("{\"Message\":\"VersionUpdate\",\"version\":\"" + Application.version + "\"}");
		Assert.False(battle._battleUI.popupUpdate.activeSelf || battle.state == BattleState.ServerCheck);
		// Maintenance opens the server-check popup and sets the battle to ServerCheck.
		Message("{\"Message\":\"ServerMaintenance\"}");
		Assert.True(battle._battleUI.popupServerCheck.activeSelf && battle.state == BattleState.ServerCheck);
		Message("{\"Message\":\"VersionUpdate\",\"version\":\"9.0.0\"}");
		Assert.True(battle._battleUI.popupUpdate.activeSelf);
		// "terminated" shows Ares_247 in the notice popup and keeps the battle in ServerCheck.
		Program.Execute("terminated");
		Engine.RunFrames(2);
		Assert.Equal((Text("Ares_247"), BattleState.ServerCheck), (battle._battleUI.notiPopup.textDescription.text, battle.state));
	}

	[Fact]
	public void ErrorCodesShowTheirMessageAndResyncOrLeave()
	{
		var battle = SignIn(u => { });
		void Fail(string code)
		{
			// Fail queues the error for scenario_complete, then sends that request and runs two
			// frames.
			GSStandIn.SetError("scenario_complete", "{\"error\":\"" + code + "\"}");
			Play.Find<RequestManager>().ScenerioComplete();
			Engine.RunFrames(2);
		}
		// Each pair is an error code and the number of the Ares_ text its toast must show; several
		// codes share a text, such as 89.
		foreach (var pair in "2:89 3:89 4:89 5:147 10:243 11:176 12:176 14:45 16:191 17:212 18:244 19:205 20:89 21:89 24:88 25:89 34:300 35:301 36:308".Split(' '))
		{
			Fail(pair.Split(':')[0]);
			Assert.Equal(Text("Ares_" + pair.Split(':')[1]), Toast);
		}
		// Code 6 has a fixed message and does not put the battle into Wait.
		Fail("6");
		Assert.Equal("Error : can't find character", Toast);
		Assert.NotEqual(BattleState.Wait, battle.state);

		// Time, gold, invalid data and a timeout resync the profile from the server.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Player(u => u.goldStr = "5000"));
		int signIns = Play.Sent("GooglePlayConnectRequest").Count;
		// These four codes put the battle into Wait, sign in again and return to Battle with the
		// server's gold.
		foreach (var (code, toast) in new[] { ("1", "Time Error"), ("8", "Error : Not enough gold"), ("9", "Error : Invalid Data"), ("timeout", "error : timeout") })
		{
			Fail(code);
			Assert.Equal((toast, BattleState.Wait), (Toast, battle.state));
			Assert.True(Engine.RunUntil(() => battle.state == BattleState.Battle, 600));
			Assert.Equal((++signIns, 5000d), (Play.Sent("GooglePlayConnectRequest").Count, (double)Play.User.gold));
			// Gold is zeroed after each round so the next resync has to bring 5000 back.
			Play.User.gold = 0;
		}
		Fail("31"); // a ban goes back to the title
		Assert.Equal("Error : 31", Toast);
		Assert.True(Engine.RunUntil(() => Play.Scene == "TitleSceneGameSpark", 400));
	}

	[Fact]
	public void AFailedResyncSignInGoesBackToTheTitle()
	{
		SignIn(u => { });
		// scenario_complete fails with code 1, which starts a resync, and the resync sign-in
		// itself times out.
		GSStandIn.SetError("GooglePlayConnectRequest", "{\"error\":\"timeout\"}");
		GSStandIn.SetError("scenario_complete", "{\"error\":\"1\"}");
		Play.Find<RequestManager>().ScenerioComplete();
		Assert.True(Engine.RunUntil(() => Play.Scene == "TitleSceneGameSpark", 600));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ServerTimeAndItsDayDriveTheDailyResets()
	{
		// day is a fixed noon UTC in Unix milliseconds; next adds 86400000 ms, one day later.
		long day = new DateTimeOffset(2030, 3, 15, 12, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds(), next = day + 86400000;
		// The raid reset time equals the server day, so no reset is due.
		SignIn(u => u.radarInfo.raidCountResetTime = day, null, ("getTime", "{\"time\":" + day + "}"));
		// The game clock must be within 30 seconds of the server time.
		Assert.InRange((TimeManager.Instance.GetTime() - new DateTime(TimeSupport.ConvertJSTimeToUnity(day))).TotalSeconds, 0, 30);
		Engine.RunSeconds(3);
		Assert.Empty(Play.Sent("raid_update_list").Concat(Play.Sent("bif_slave_reset")));

		GSStandIn.SetReply("getTime", "{\"time\":" + next + "}");
		GSStandIn.SetReply("raid_update_list", "{\"radarInfo\":{\"raidCountResetTime\":" + next + "}}");
		GSStandIn.SetReply("bif_slave_reset", "{\"bifInfo\":{\"resetTime\":" + next + "}}");
		// "background" makes the game ask for the time again, which now returns the next day.
		Program.Execute("background");
		Engine.RunSeconds(3);
		// The second getTime request moves the clock to the next day, and the raid reset time
		// takes that day from the reply.
		Assert.Equal((2, 16, 16), (Play.Sent("getTime").Count, TimeManager.Instance.GetTime().Day, new DateTime(Play.User.radarInfo.raidCountResetTime).Day));
		// Each daily reset goes out exactly once.
		Assert.Single(Play.Sent("raid_update_list"));
		Assert.Single(Play.Sent("bif_slave_reset"));
		Assert.Empty(Engine.Exceptions);
	}
}
