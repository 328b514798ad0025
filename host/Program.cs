// The start: does the engine's host part (the scene table, the server stand-in's replies for its own
// run, the first scene, the frame loop) and prints what a player would see change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;

public static partial class Program
{
	static readonly Type[] Title = { typeof(TitleUI), typeof(SystemInitializerGameSpark) };
	static readonly string[] TitleHidden = { "nodeLoading", "popupUpdate", "popupServerCheck", "alertPopup", "checkSavePopup", "nicknamePopup", "notiPopup", "newServerPopup" };

	static readonly Type[] Battle = { typeof(BattleManager), typeof(GameManager), typeof(ObjectPoolManager), typeof(SoundManager), typeof(ImageManager),
		typeof(PlayfabManager) }; // options: the cloud save's manager with its retry popup
	// The battle scene's closed popups and screens, and the tabs other than the hero list.
	static readonly string[] BattleHidden = {
		"notiPopup", "popupUpdate", "popupServerCheck", "popupPremium", "_popupToMain", "_popupDead", "nodeStun", "nodeIce", "nodeFire",
		"characterInfoUI", "rebirthUI", "nodeSkillEffectBG", "toast", "nodeRaidCharacterList", "_raidUI",
		"nodeChallenge", "nodeRelic", "_shopUI", "_nodeGachaList", "gatchaResultUI", "optionUI", "playModeUI", "storyUI",
		"gatchaConfirmPopup", "raidResultPopup", "forgottenDungeonResultPopup", "popupPassiveOpen", "popupKnightPassiveOpen",
		"screenChangeUI", "stageSceneUI", "achievementUI", "rewardReceivePopup", "forgottenDungeonUI", "relicUI", "nodeForgottenLimit",
		"bifAriaUI", "bifResultPopup", "bifFindPopup", "tutorialManager", "nodeToast", "nodeBuffToast", "nodeBuffExplain",
		"uiPassiveInfo", "nodeExplain", "popupSoulReset", "popupSoulTransition", "upgradeUI", "promotionUI", "equipmentUI", "infoPopup",
		"popupUpgrade", "resetPopup", "resultPopup", "gatchaLevelUpPopup", "popupBuyItem", "stoneManagementUI", "nodeLanguage",
		"nodeLanguageRestart", "nodeCoupon", "nodeCouponReward", "autoRebirthUI",
		"PopupEquipmentUpgrade.nodeResult",
		// Squad: a portrait's long-press menu, the notice that no hero is left to add.
		"CharacterPortrait.nodeMenu", "nodeEmptySquad",
		// Raids and stones: the stone screen's expand and upgrade popups.
		"StoneManagementUI.nodeInventoryExpand", "StoneManagementUI.nodeUpgradeSlot",
		// Shop: the shortage notice.
		"ShopUI.popupShortageCost",
		// Options: the failed save's retry popup.
		"PlayfabManager.popupRetry",
		// Tutorial: its own summon entry is the gacha tab's first one (set in the scene table), so its placeholder stays closed.
		"TutorialManager.gatchaItem",
		// Town view: a region's zone panel is the town's shared one (set in the scene table). The achievement notice starts off.
		"RegionUI._zoneInfoUI", "imageAchievementNotice",
		// The town's offer back to the last field is a popup, shown when the player opens it.
		"PopupToLastField" };

	/// <summary>What each scene holds, as the engine's scene files would.</summary>
	public static void RegisterScenes()
	{
		Engine.RegisterScene("SplashScene", new[] { typeof(SplashScene) });
		Engine.RegisterScene("TitleScene", Title, TitleHidden);
		Engine.RegisterScene("TitleSceneGameSpark", Title, TitleHidden);
		Engine.RegisterScene("BattleScene", Battle, BattleHidden);
		// The scene's lists of clips and animations: one clip per sound, one animation per skill.
		Engine.RegisterList("SoundManager.clip", Enum.GetValues(typeof(SoundType)).Length);
		foreach (var attack in new[] { "ad", "md", "tap" }) Engine.RegisterList("SoundManager." + attack, 1);
		Engine.RegisterList("BattleUI.animSkill", 30);
		// Gacha tab: the summon level and the draw entries (single, ten); ticket entries read the elite timer,
		// which frees only Ruby draws. The reveal holds ten cards.
		Engine.RegisterContent("BattleScene", "BattleUI._nodeGachaList", typeof(GambleLevelUI));
		foreach (var (one, ten, elite) in new[] { (1, 2, false), (3, 4, true), (5, 6, true), (7, 8, true) })
			Engine.RegisterContent("BattleScene", "BattleUI._nodeGachaList", typeof(GatchaListItem), c => { var item = (GatchaListItem)c; item.shopDBNum = one; item.shopDBNum10 = ten; item.isElite = elite; if (one == 1) item.transform.parent.parent.GetComponent<BattleUI>().tutorialManager.gatchaItem = item; });
		Engine.RegisterList("GatchaResultUI.resultList", 10);
		// The events of the animations that the scripts listen to: the reveal's star for each hero shown and, after ten, its
		// card list; the relic draw's change, when the new row is uncovered.
		Engine.RegisterAnimationEvents("one time", "star");
		Engine.RegisterAnimationEvents("ten time", Enumerable.Repeat("star", 10).Append("card ui").ToArray());
		Engine.RegisterAnimationEvents("animation", "change");
		// Relics: the relic screen sits inside the relic tab, which BattleUI.OnBtnRelic opens.
		Engine.RegisterContent("BattleScene", "BattleUI.nodeRelic", typeof(RelicUI), c => c.transform.parent.parent.GetComponent<BattleUI>().relicUI = (RelicUI)c);
		// Raids and stones: the raid card in the challenge tab, one upgrade row per stone slot.
		Engine.RegisterContent("BattleScene", "BattleUI.nodeChallenge", typeof(RaidItem));
		foreach (var row in new[] { "btnSlotUpgrade", "textUpgradeLevel", "textSlotName", "textCash" }) Engine.RegisterList("StoneManagementUI." + row, 6);
		// The buff icons of the top bar and the monster panel: one per skill that lasts (skill IDs 5, 8, 9, 12).
		foreach (var skillID in new[] { 5, 8, 9, 12 })
		{
			Engine.RegisterContent("BattleScene", "BattleUI._summaryUI", typeof(UnityEngine.UI.Image), c => c.transform.parent.GetComponent<SummaryUI>().bufList.Add(new BuffIcon { image = (UnityEngine.UI.Image)c, skillID = skillID }));
			Engine.RegisterContent("BattleScene", "BattleUI._monsterUI", typeof(UnityEngine.UI.Image), c => c.transform.parent.GetComponent<MonsterUI>().bufList.Add(new BuffIcon { image = (UnityEngine.UI.Image)c, skillID = skillID }));
		}
		// Forgotten dungeon and side-dungeon bosses: the sweep result's nine item rows; the side-dungeon card in the
		// challenge tab opens the battle UI's side-dungeon screen, which lists one row per boss.
		foreach (var row in new[] { "nodeDrop", "textDrop" }) Engine.RegisterList("PopupForgottenDungeonSweepResult." + row, 9);
		Engine.RegisterList("BifAriaUI.slaveList", 3);
		Engine.RegisterContent("BattleScene", "BattleUI.nodeChallenge", typeof(BifariaItem), c =>
		{
			var item = (BifariaItem)c;
			UnityEngine.Object.Destroy(item.bifAriaUI.gameObject);
			item.bifAriaUI = c.transform.parent.parent.GetComponent<BattleUI>().bifAriaUI;
		});
		// Shop: the potion panel sits in the shop tab and shows with it (no script opens it).
		Engine.RegisterContent("BattleScene", "BattleUI._shopUI", typeof(PopupBuyPotion), c => { var p = (PopupBuyPotion)c; for (int i = 0; i < 4; i++) p.textAmountControl[i].text = "+" + p.amountControl[i]; });
		// Options: the scene sets the back key's popup to quit (an inspector flag); set here from an image placed in it.
		Engine.RegisterContent("BattleScene", "BattleUI._popupToMain", typeof(UnityEngine.UI.Image), c => c.transform.parent.GetComponent<PopupToMain>().quitApplication = true);
		// Tutorial: one focus layout per step of the Tutorial table.
		Engine.RegisterList("TutorialManager.tutorialFocusPos", 18);
		// Story: one picture per story row that names one.
		Engine.RegisterList("StoryUI.imageList", 3);
		// Town view (GameManager's town root): the world map with a region and two fields' zones, the shared zone
		// panel (closed), and the offer back to the last field.
		ZoneInfoUI zone = null;
		Engine.RegisterContent("BattleScene", "GameManager.nodeTownScene", typeof(ZoneInfoUI), c => { zone = (ZoneInfoUI)c; c.gameObject.SetActive(false); });
		Engine.RegisterContent("BattleScene", "GameManager.nodeTownScene", typeof(WorldmapUI), c => ((WorldmapUI)c)._worldmapNum = 1);
		Engine.RegisterContent("BattleScene", "GameManager.nodeTownScene", typeof(RegionUI), c => { ((RegionUI)c)._fieldNum = 1; ((RegionUI)c)._zoneInfoUI = zone; });
		foreach (var field in new[] { 1, 2 }) Engine.RegisterContent("BattleScene", "GameManager.nodeTownScene", typeof(ZoneUI), c => ((ZoneUI)c).fieldNum = field);
		Engine.RegisterContent("BattleScene", "GameManager.nodeTownScene", typeof(PopupToLastField));
	}

	/// <summary>A clean engine with the scene table and the start's server replies, at the splash scene.</summary>
	public static void Boot()
	{
		Engine.Reset();
		RegisterScenes();
		SetServerReplies();
		Engine.LoadScene("SplashScene");
	}

	/// <summary>
	/// Runs a line as the player's tap: "Component.Handler args" (or "Component[i].Handler args" where the
	/// scene holds several), "reply key json", "error key json", "server", "frames N", "key KeyCode [up]"; the server's
	/// pushes "message json", "terminated", "chat text"; "background" (to the background and back).
	/// </summary>
	public static string Execute(string line)
	{
		var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return null;
		switch (parts[0])
		{
			case "frames": Engine.RunFrames(int.Parse(parts[1])); return null;
			case "reply": GSStandIn.SetReply(parts[1], parts[2]); return null;
			case "error": GSStandIn.SetError(parts[1], parts[2]); return null;
			case "server": SetServerReplies(); return null; // the host's own replies again, after a fixed "reply"
			case "key": Engine.SetKey(Enum.Parse<KeyCode>(parts[1]), parts.Length < 3 || parts[2] != "up"); return null; // "key Escape" holds it, "key Escape up" lets go
			// The server's pushes, and the app going to the background and back.
			case "message": GSStandIn.RaiseScriptMessage(line.Trim().Substring(8)); return null;
			case "terminated": GSStandIn.RaiseSessionTerminated(); return null;
			case "chat": GSStandIn.RaiseTeamChat(line.Trim().Substring(5)); return null;
			case "background": Engine.Pause(true); Engine.Pause(false); return null;
		}
		var dot = parts[0].LastIndexOf('.');
		if (dot < 0) return "unknown command: " + parts[0];
		string typeName = parts[0].Substring(0, dot), method = parts[0].Substring(dot + 1);
		int index = 0;
		var bracket = typeName.IndexOf('[');
		if (bracket >= 0)
		{
			index = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
			typeName = typeName.Substring(0, bracket);
		}
		var type = typeof(TitleUI).Assembly.GetType(typeName) ?? typeof(Component).Assembly.GetType(typeName); // a game script, or an engine control such as UnityEngine.UI.Toggle
		if (type == null) return "no such component: " + typeName;
		var found = Engine.FindAll(type);
		if (index >= found.Count) return "not on screen: " + typeName + (index > 0 ? "[" + index + "]" : "");
		var args = parts.Skip(1).SelectMany(p => p.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
		var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
		if (m == null) return "no handler " + method + " with " + args.Length + " arguments on " + typeName;
		var values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		Engine.Schedule(() => m.Invoke(found[index], values));
		Engine.RunFrames(1);
		return null;
	}

	static object Convert(string text, Type type)
	{
		if (type.IsEnum) return Enum.Parse(type, text);
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Engine.RunFrames(1);
			Report();
			if (Engine.QuitRequested) return;
		}
	}

	public static void Main(string[] args)
	{
		Boot();
		// Equipment: the hand run's player owns gear to equip and upgrade.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => SignInReply(GearedPlayer));
		// Story and tutorial: "new" signs in a brand-new player (named, tutorial not done).
		if (args.Contains("new")) GSStandIn.SetReply("GooglePlayConnectRequest", r => SignInReply(user => user.nickName = "Player"));
		Report();
		Run(60);
		Execute("TitleUI.OnBtnStart");
		Console.WriteLine("tap: TitleUI.OnBtnStart");
		Run(60 * 60);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			var error = Execute(line);
			if (error != null) Console.WriteLine(error);
			Run(60);
		}
	}
}
