/*
 * Covers the battle scene's squad bar, hero list, hero detail screen and passive bonus panel.
 * StartWithHeroes signs in a player with extra heroes and an optional change to UserData, then
 * waits for the battle; TapHero finds a list entry by hero id and calls its handler by index,
 * running 30 frames so replies and popups settle. A squad change is checked in three places that
 * must agree: the event sent, Play.User.squad, and the battle's characters and portraits. Refusals
 * are read from the toast and from the absence of a character_squad_change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>Squad and hero screen: the hero list, adding and swapping heroes, the hero screen, the passive bonuses.</summary>
public class SquadTests
{
	// A returning player: the start squad (1 Bram, 2 Kestrel, 3 Ilsa) and, outside it, 4 Wren (grade 1, locked),
	// 5 Bram (grade 2) and 6 Wren (grade 6, Ranger).
	static BattleManager StartWithHeroes(Action<UserData> change = null)
	{
		Program.Boot();
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(user =>
		{
			user.nickName = "Player";
			user.tutorialIndex = int.MaxValue;
			// Heroes get ids in acquiring order, so these three become 4, 5 and 6, the lock
			// landing on 4.
			user.AcquireCharacter(4).isLock = true;
			user.AcquireCharacter(6);
			user.AcquireCharacter(29);
			// The caller's change runs last, so it can override any field set above before the
			// reply is built.
			change?.Invoke(user);
		}));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		return Play.Find<BattleManager>();
	}

	static List<CharacterListItem> Shown() => Engine.FindAll(typeof(CharacterListItem)).Cast<CharacterListItem>().ToList();

	static void TapHero(uint id, string handler = "OnBtn")
	{
		// FindIndex gives -1 when no shown entry has that id; the test requires Execute to return
		// null.
		Assert.Null(Program.Execute("CharacterListItem[" + Shown().FindIndex(i => i.GetInfo().id == id) + "]." + handler));
		Engine.RunFrames(30);
	}

	/// <summary>
	/// Returns null while the toast is hidden, so an old text is not read as a new message.
	/// </summary>
	static string Toast(BattleManager battle) => battle._battleUI.toast.gameObject.activeSelf ? battle._battleUI.toast.textString.text : null;

	[Fact]
	public void HeroListHoldsEveryHeroSquadFirstThenLockedThenGrade()
	{
		var battle = StartWithHeroes();
		var content = battle._battleUI._nodeCharacterListContent.transform;

		Func<IEnumerable<uint>> order = () => Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<CharacterListItem>().GetInfo().id);
		// Squad members 1, 2, 3 first, then locked 4, then 6 before 5 since grade 6 outranks grade
		// 2.
		Assert.Equal(new uint[] { 1, 2, 3, 4, 6, 5 }, order());
		Assert.Equal("Wren +0", Shown().Single(i => i.GetInfo().id == 6).textName.text);

		// A hero gone from the player's list leaves the list, a new one joins it in its place in the order.
		Play.User.RemoveCharacter(Play.User.GetCharacterInfo(5));
		Play.User.AcquireCharacter(30);
		battle.UpdateCharacterList();
		Engine.RunFrames(1);
		// After 5 is removed and a new hero gets id 7, the refreshed list places 7 last.
		Assert.Equal(new uint[] { 1, 2, 3, 4, 6, 7 }, order());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AddingAHeroSendsTheSlotAndTakesTheServersSquad()
	{
		var battle = StartWithHeroes();
		var ui = battle._battleUI;

		// Pressing portrait 1 and running 40 frames opens its menu; Change then lists only heroes
		// outside the squad.
		Program.Execute("CharacterPortrait[1].OnPointerDown");
		Engine.RunFrames(40);
		Assert.True(ui._suqadUI.portraits[1].nodeMenu.activeSelf);
		Program.Execute("CharacterPortrait[1].OnBtnChange");
		Assert.Equal(new uint[] { 4, 5, 6 }, Shown().Select(i => i.GetInfo().id).OrderBy(id => id));
		TapHero(6);

		var sent = Play.Sent("character_squad_change").Single();
		Assert.Equal(6L, System.Convert.ToInt64(sent.Attributes["characterID"]));
		// squadSlot is one-based: portrait index 1 sends slot 2.
		Assert.Equal(2L, System.Convert.ToInt64(sent.Attributes["squadSlot"]));
		// The fourth slot reads 0, empty.
		Assert.Equal(new uint[] { 1, 6, 3, 0 }, Play.User.squad.Take(4));
		Assert.Equal(6u, ui._suqadUI.portraits[1].GetID());
		Assert.Equal("LV.1 Wren", ui._suqadUI.portraits[1].textName.text);
		Assert.Equal(6u, battle.characterList[1].ID);
		Assert.Equal(6, Shown().Count);
		// A grade-6 Ranger lifts the Ranger bonus from 0 to 1.
		Assert.True(ui.popupPassiveOpen.gameObject.activeSelf);
		Assert.Equal("Ranger bonus unlocked!", ui.popupPassiveOpen.textDescription.text);
		Assert.Equal("Lv 1", ui.popupPassiveOpen.textPassiveNextLevel.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SquadAddRefusesANameAlreadyInAnotherSlotAndTheServersErrors()
	{
		var battle = StartWithHeroes();
		GSStandIn.SetError("character_squad_change", "{\"error\":\"" + (int)ErrorCode.CODE_EXIST_SQUAD + "\"}");

		// Bram (grade 2) may not join beside Bram in slot 1 ...
		Program.Execute("CharacterPortrait[1].OnBtnSelectCharacter");
		TapHero(5);
		Assert.Equal("The same hero can join the squad only once.", Toast(battle));
		Assert.Empty(Play.Sent("character_squad_change"));

		// ... but may take Bram's own slot; the server's refusal reaches HandleErrorCode and the squad stays.
		battle._battleUI.toast.gameObject.SetActive(false);
		Program.Execute("CharacterPortrait[0].OnBtnSelectCharacter");
		TapHero(5);
		// Portrait 0 sends slot 1; the error set above makes the server refuse it with the same
		// message.
		Assert.Equal(1L, System.Convert.ToInt64(Play.Sent("character_squad_change").Single().Attributes["squadSlot"]));
		Assert.Equal("The same hero can join the squad only once.", Toast(battle));
		Assert.Equal(new uint[] { 1, 2, 3 }, Play.User.squad.Take(3));
		// The loading indicator is hidden again after the refusal.
		Assert.False(battle._battleUI.indicator.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WithEveryHeroInTheSquadTheChoiceIsEmpty()
	{
		// Play.Start's player has no hero outside the squad, so choosing for the fourth slot lists
		// nothing and shows nodeEmptySquad.
		var battle = Play.Start();
		Assert.False(battle._battleUI.nodeEmptySquad.activeSelf);

		Program.Execute("CharacterPortrait[3].OnBtnSelectCharacter");

		Assert.Empty(Shown());
		Assert.True(battle._battleUI.nodeEmptySquad.activeSelf);
	}

	[Fact]
	public void SwapPutsTheChosenHeroIntoTheTappedSquadHerosSlot()
	{
		var battle = StartWithHeroes();

		// Entering with hero 4 lists the squad members to swap out; tapping 3 puts 4 in that slot
		// without any server event.
		Program.Execute("BattleManager.ShowSelectCharacterEnter 4");
		Assert.Equal(new uint[] { 1, 2, 3 }, Shown().Select(i => i.GetInfo().id).OrderBy(id => id));
		TapHero(3);

		Assert.Equal(new uint[] { 1, 2, 4 }, Play.User.squad.Take(3));
		Assert.Equal(4u, battle.characterList[2].ID);
		Assert.Equal(4u, battle._battleUI._suqadUI.portraits[2].GetID());
		Assert.Empty(Play.Sent("character_squad_change"));

		// Wren (grade 6) may not come in beside Wren (grade 1).
		Program.Execute("BattleManager.ShowSelectCharacterEnter 6");
		TapHero(1);
		Assert.Equal(new uint[] { 1, 2, 4 }, Play.User.squad.Take(3));
		Assert.Equal("The same hero can join the squad only once.", Toast(battle));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HeroScreenShowsStatsAndSkillsGreyedBelowTheirLevel()
	{
		var battle = StartWithHeroes(user => { user.GetCharacterInfo(6).levelValue = 10; user.GetCharacterInfo(6).PrepareSave(); });
		var info = battle._battleUI.characterInfoUI;

		TapHero(6, "OnBtnIcon");
		Engine.RunFrames(1);

		Assert.True(info.gameObject.activeSelf);
		var detail = info.detailUI;
		Assert.Equal("Wren +0", detail.textName.text);
		// Level 10 of a maximum 60.
		Assert.Equal("10/60", detail.textLevel.text);
		Assert.Equal("20%", detail.textCritical.text);
		var skills = Enumerable.Range(0, detail.nodeSkillContent.transform.childCount).Select(i => detail.nodeSkillContent.transform.GetChild(i).GetComponent<SkillInfoItem>()).ToList();
		Assert.Equal(7, skills.Count);
		// Skills needing a level above 10 show their requirement; the fifth needs 20.
		Assert.Equal(new[] { false, false, false, false, true, true, true }, skills.Select(s => s.textRequireLevel.gameObject.activeSelf));
		Assert.Equal("20Lv", skills[4].textRequireLevel.text);

		Program.Execute("CharacterInfoUI.OnBtnClose");
		Assert.False(info.gameObject.activeSelf);

		// A skill's tooltip: its name while the skill is cast, then it fades.
		Program.Execute("CharacterPortrait[0].OnBtnActiveSkill");
		var tip = Play.Find<SkillDescriptionUI>();
		Assert.Equal("Shield Bash", tip.textSkillName.text);
		// Within 1.5 seconds the tooltip is gone entirely.
		Engine.RunSeconds(1.5f);
		Assert.Empty(Engine.FindAll(typeof(SkillDescriptionUI)));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PassiveBonusesSumJobGradesWingAndPlayMode()
	{
		var battle = StartWithHeroes(user =>
		{
			// Hero 6 in the fourth slot adds a grade-6 Ranger, giving Ranger level 1 with a count
			// of 6/18.
			user.squad[3] = 6;
			user.featherPassiveLevel = 2;
			user.modeIndex = 2;
			user.modeLevel = 3;
			user.GetCharacterInfo(1).levelValue = 50;
			user.GetCharacterInfo(1).PrepareSave();
		});
		var ui = battle._battleUI.passiveSkillUI;

		Program.Execute("PassiveSkillUI.OnBtnPassiveInfo");

		Assert.True(ui.uiPassiveInfo.activeSelf);
		Assert.Equal("Ranger Lv 1", ui.textInfoName[3].text);
		Assert.Equal("6/18", ui.textInfoCount[3].text);
		Assert.Equal("Tanker Lv 0", ui.textInfoName[0].text);
		Assert.Equal("Wing Lv 2", ui.textFeatherPassiveName.text);
		// Gold: Bram's level-50 passive (+10) and play mode 2 at level 3 (20 + 4 * 2); magi: wing level 2 (+10).
		Assert.Equal("38%", ui.textGoldValue.text);
		// Gold adds 10 + 28 = 38%.
		Assert.Equal("10%", ui.textMagiValue.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevellingAHeroPastAPassivesLevelShowsTheUnlock()
	{
		var battle = Play.Start();
		// Level 4 with 1000 gold lets one tap raise hero 1 past its passive's level, which opens
		// the unlock popup for Tough Hide.
		Play.User.GetCharacterInfo(1).levelValue = 4;
		Play.User.gold = 1000;

		TapHero(1);

		var popup = battle._battleUI.popupKnightPassiveOpen;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("Tough Hide", popup.textSkillName.text);
		Assert.Empty(Engine.Exceptions);
	}
}
