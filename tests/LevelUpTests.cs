/*
 * Tests hero level-ups bought with gold from the battle's hero list item: single taps, the
 * ten-level button that a long press reveals, the max level, lacking gold, the lock toggle and a
 * server refusal. Every test goes through StartWithGold, which boots, signs in a player whose only
 * variable is the gold balance and waits for the battle. Taps are sent to the item's handlers by
 * name through Program.Execute. Each test then checks the hero's level, the local gold, the
 * requests recorded by Play.Sent, the visible UI and that Engine logged no exceptions.
 */
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>Hero level-up with gold (one tap, the ten-level button) and the hero lock, from the hero list.</summary>
public class LevelUpTests
{
	/// <summary>The battle with the given gold; waves pay nothing, so gold moves only by level-ups.</summary>
	static CharacterListItem StartWithGold(string gold)
	{
		// Boot comes first so the sign-in and next_wave replies below replace what it set up,
		// before any frame runs.
		Program.Boot();
		// The maximum tutorialIndex puts the player past every tutorial step, so the first tap
		// reaches the level-up handler rather than a guide.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u => { u.nickName = "Player"; u.tutorialIndex = int.MaxValue; u.goldStr = gold; }));
		// gainGold and acquireMagi of "0" keep the wave rewards from moving the balances that the
		// tests compare.
		GSStandIn.SetReply("next_wave", "{\"currentStage\":1,\"currentWave\":1,\"maxStage\":1,\"gainGold\":\"0\",\"acquireMagi\":\"0\",\"modeLevel\":1,\"modeStage\":1}");
		// Two frames let the title scene finish starting before its start button is pressed.
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		// The wait is bounded at 3000 frames, so a battle that never starts fails the assert
		// instead of hanging the test.
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		return Play.Find<CharacterListItem>();
	}

	/// <summary>
	/// Down and up in the same frame count as a short press: one level. A press held over frames is
	/// the long press tested below.
	/// </summary>
	static void Tap()
	{
		Program.Execute("CharacterListItem.OnPointerDown");
		Program.Execute("CharacterListItem.OnPointerUp");
	}

	[Fact]
	public void TapLevelsUpPaysTheLevelGoldAndSends()
	{
		var item = StartWithGold("1000");
		var hero = item.GetInfo();
		double hp = Play.Find<BattleManager>().playerData.maxHP;

		Tap();

		// The first level costs 10 gold: 1000 - 10 = 990.
		Assert.Equal(2, (int)hero.levelValue);
		Assert.Equal(990.0, (double)Play.User.gold);
		Assert.True(Play.Find<BattleManager>().playerData.maxHP > hp);
		// Exactly one gold_level_up goes out, and its characterID is the hero's id widened to
		// long.
		Assert.Equal((long)hero.id, Play.Sent("gold_level_up").Single().Attributes["characterID"]);
		Engine.RunFrames(2);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CrossingAPassiveLevelOpensItsPopupOnce()
	{
		var item = StartWithGold("1000");
		var popup = Play.Find<BattleManager>()._battleUI.popupKnightPassiveOpen;
		// Three taps bring the hero from level 1 to 4, which opens no passive popup.
		for (int i = 0; i < 3; i++) Tap();
		Assert.False(popup.gameObject.activeSelf);

		// The fourth tap reaches level 5, which opens the popup for passive data 2.
		Tap();

		Assert.Equal(5, (int)item.GetInfo().levelValue);
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(MonoSingleton<DataManager>.Instance.GetPassiveData(2).name, popup.textSkillName.text);
		// The four levels cost 10, 11, 13 and 14, so 1000 - 48 = 952 gold remains.
		Assert.Equal(1000.0 - 10 - 11 - 13 - 14, (double)Play.User.gold);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LongPressShowsTheTenLevelButtonAndItPaysTheSumUpToTheMax()
	{
		var item = StartWithGold("1000");
		// Held for 40 frames, the press shows the ten-level button and buys no level.
		Program.Execute("CharacterListItem.OnPointerDown");
		Engine.RunFrames(40);
		Program.Execute("CharacterListItem.OnPointerUp");
		Assert.Equal(1, (int)item.GetInfo().levelValue);
		Assert.True(item.btn10.gameObject.activeSelf);
		// Grade 1 stops at level 10: levels 1 to 9 are summed.
		Assert.Equal(TextSupport.ToFormatString(149.0), item.text10.text);

		Program.Execute("CharacterListItem.OnBtn10");

		Assert.Equal(10, (int)item.GetInfo().levelValue);
		// Nine levels cost 149 in all: 1000 - 149 = 851.
		Assert.Equal(851.0, (double)Play.User.gold);
		Assert.Equal((long)item.GetInfo().id, Play.Sent("gold_level_up10").Single().Attributes["characterID"]);

		// At the max nothing more is offered.
		Engine.RunFrames(200);
		// After the frames run, the button reads Max. Neither a tap nor the ten-level button sends
		// a request or takes gold.
		Assert.Equal("Max", item.buttonText.text);
		Tap();
		Program.Execute("CharacterListItem.OnBtn10");
		Assert.Equal(10, (int)item.GetInfo().levelValue);
		Assert.Equal(851.0, (double)Play.User.gold);
		Assert.Empty(Play.Sent("gold_level_up"));
		Assert.Single(Play.Sent("gold_level_up10"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WithoutTheGoldNothingChanges()
	{
		// Nine gold is one short of the first level's 10, so both the single and the ten-level
		// purchase are refused.
		var item = StartWithGold("9");
		Tap();
		Program.Execute("CharacterListItem.OnBtn10");

		Assert.Equal(1, (int)item.GetInfo().levelValue);
		Assert.Equal(9.0, (double)Play.User.gold);
		Assert.Empty(Play.Sent("gold_level_up"));
		Assert.Empty(Play.Sent("gold_level_up10"));
		// When the gold is short, the price is shown in red.
		Assert.Equal(Color.red, item.buttonText.color);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LockTogglesAndSendsTheFlag()
	{
		var item = StartWithGold("0");
		uint id = item.GetInfo().id;

		// Locking needs no gold, which is why this test starts with "0".
		Program.Execute("CharacterListItem.OnBtnLock");
		Engine.RunFrames(2);

		Assert.True(Play.User.GetCharacterInfo(id).isLock);
		Assert.True(item.imageLock.gameObject.activeSelf);
		Assert.Equal(MonoSingleton<TextManager>.Instance.GetText("Ares_195"), item.textLock.text);
		var sent = Play.Sent("character_lock").Single().Attributes;
		Assert.Equal((long)id, sent["characterID"]);
		// The lock flag is sent as 1 when locking and 0 when unlocking.
		Assert.Equal(1L, sent["lock"]);

		Program.Execute("CharacterListItem.OnBtnLock");
		Engine.RunFrames(2);
		Assert.False(Play.User.GetCharacterInfo(id).isLock);
		// The second request is the unlock. The label switches back from Ares_195 to Ares_194.
		Assert.Equal(0L, Play.Sent("character_lock")[1].Attributes["lock"]);
		Assert.Equal(MonoSingleton<TextManager>.Instance.GetText("Ares_194"), item.textLock.text);
		Assert.Empty(Engine.Exceptions);

		// A third toggle whose reply is an error shows the server's message in the battle toast.
		GSStandIn.SetError("character_lock", "{\"error\":\"6\"}");
		Program.Execute("CharacterListItem.OnBtnLock");
		Engine.RunFrames(2);
		Assert.Equal("Error : can't find character", Play.Find<BattleManager>()._battleUI.toast.textString.text);
	}

	[Fact]
	public void NotEnoughGoldOnTheServerResyncsThePlayer()
	{
		var item = StartWithGold("1000");
		GSStandIn.SetError("gold_level_up", "{\"error\":\"8\"}");
		Tap();
		// The level rises before the reply arrives. The error reply only comes two frames later.
		Assert.Equal(2, (int)item.GetInfo().levelValue);
		Engine.RunFrames(2);
		Assert.Equal("Error : Not enough gold", Play.Find<BattleManager>()._battleUI.toast.textString.text);

		// After the toast the player signs in again and the server's profile replaces the local one.
		var user = Play.User;
		// A new sign-in replaces the Play.User object. Comparing references detects this within
		// 600 frames.
		Assert.True(Engine.RunUntil(() => Play.User != user, 600));
		Assert.Equal(2, Play.Sent("GooglePlayConnectRequest").Count);
		// The server's profile brings back level 1 and the full 1000 gold, undoing the local
		// purchase.
		Assert.Equal(1, (int)Play.User.characterList.Single(c => c.id == item.GetInfo().id).levelValue);
		Assert.Equal(1000.0, (double)Play.User.gold);
		Assert.Empty(Engine.Exceptions);
	}
}
