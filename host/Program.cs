// The start: does the engine's host part (the scene table, the server stand-in's replies for its own
// run, the first scene, the frame loop) and prints what a player would see change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;

public static class Program
{
	static readonly Type[] Title = { typeof(TitleUI), typeof(SystemInitializerGameSpark) };
	static readonly string[] TitleHidden = { "nodeLoading", "popupUpdate", "popupServerCheck", "alertPopup", "checkSavePopup", "nicknamePopup", "notiPopup", "newServerPopup" };

	static readonly Type[] Battle = { typeof(BattleManager), typeof(GameManager), typeof(ObjectPoolManager), typeof(SoundManager), typeof(ImageManager) };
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
		"StoneManagementUI.nodeInventoryExpand", "StoneManagementUI.nodeUpgradeSlot" };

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
			Engine.RegisterContent("BattleScene", "BattleUI._nodeGachaList", typeof(GatchaListItem), c => { var item = (GatchaListItem)c; item.shopDBNum = one; item.shopDBNum10 = ten; item.isElite = elite; });
		Engine.RegisterList("GatchaResultUI.resultList", 10);
		// Relics: the relic screen sits inside the relic tab, which BattleUI.OnBtnRelic opens.
		Engine.RegisterContent("BattleScene", "BattleUI.nodeRelic", typeof(RelicUI), c => c.transform.parent.parent.GetComponent<BattleUI>().relicUI = (RelicUI)c);
		// Raids and stones: the raid card in the challenge tab, one upgrade row per stone slot.
		Engine.RegisterContent("BattleScene", "BattleUI.nodeChallenge", typeof(RaidItem));
		foreach (var row in new[] { "btnSlotUpgrade", "textUpgradeLevel", "textSlotName", "textCash" }) Engine.RegisterList("StoneManagementUI." + row, 6);
	}

	/// <summary>
	/// The server's answers that the start needs: a new player's profile and the version for the sign-in,
	/// the time, and the next wave of the stage with its gold.
	/// </summary>
	public static void SetServerReplies()
	{
		// A new player who has named the hero and finished the tutorial.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => SignInReply(user => { user.nickName = "Player"; user.tutorialIndex = int.MaxValue; }));
		GSStandIn.SetReply("nickname_setting", r => GSReply.Data("{\"name\":\"" + r.Attributes["Nickname"] + "\"}"));
		GSStandIn.SetReply("getTime", r => GSReply.Data("{\"time\":" + JsNow + "}"));
		GSStandIn.SetReply("raid_update_list", r => GSReply.Data("{\"radarInfo\":" + JsonUtility.ToJson(NewDay(UserDataAccessor.currentUser.radarInfo)) + "}"));
		GSStandIn.SetReply("next_wave", r =>
		{
			int stage = System.Convert.ToInt32(r.Attributes["currentStage"]), wave = System.Convert.ToInt32(r.Attributes["currentWave"]);
			var field = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum(stage));
			if (wave < field.waveCount) wave++;
			else { stage++; wave = 1; }
			var user = UserDataAccessor.currentUser;
			return GSReply.Data(JsonConvertNextWave(stage, wave, Math.Max(stage, (int)user.maxStageValue), 10 * stage, user));
		});
		// Hero lock: the server answers with the hero's record, locked as sent.
		GSStandIn.SetReply("character_lock", r =>
		{
			var hero = UserDataAccessor.currentUser.GetCharacterInfo((uint)System.Convert.ToInt64(r.Attributes["characterID"]));
			hero.PrepareSave();
			hero = JsonUtility.FromJson<CharacterInfo>(JsonUtility.ToJson(hero));
			hero.isLock = System.Convert.ToInt64(r.Attributes["lock"]) == 1;
			return GSReply.Data("{\"Result\":" + JsonUtility.ToJson(hero) + "}");
		});
		// Equipment: the item goes into its part's slot (taking off what was there) or comes off the hero; an upgrade
		// succeeds, spends one stone of the item's grade and the protection's ruby.
		GSStandIn.SetReply("character_equip", r =>
		{
			var user = UserDataAccessor.currentUser;
			uint hero = System.Convert.ToUInt32(r.Attributes["character_id"]), id = System.Convert.ToUInt32(r.Attributes["equipment_id"]);
			var character = ServerCopy(user.GetCharacterInfo(hero));
			var list = user.equipmentList.Select(ServerCopy).ToList();
			var item = list.First(e => e.id == id);
			int part = (int)MonoSingleton<DataManager>.Instance.GetEquipmentData(item.dbnumValue).part;
			bool off = item.equippedCharacter == hero;
			foreach (var worn in list.Where(e => e.id == character.equipment[part])) worn.equippedCharacter = 0;
			character.equipment[part] = off ? 0 : id;
			item.equippedCharacter = off ? 0 : hero;
			return GSReply.Data(JsonUtility.ToJson(new ResponseCharacterEquip { characterInfo = character, equipmentList = list }));
		});
		GSStandIn.SetReply("character_equip_upgrade", r =>
		{
			var user = UserDataAccessor.currentUser;
			var list = user.equipmentList.Select(ServerCopy).ToList();
			var item = list.First(e => e.id == System.Convert.ToUInt32(r.Attributes["equipment_id"]));
			var data = MonoSingleton<DataManager>.Instance;
			var stone = new Item();
			stone.CopyValue(user.GetItem(data.GetItemData("E_UpStone" + data.GetEquipmentData(item.dbnumValue).grade).num));
			stone.count--;
			int cash = user.cashValue - ((long)r.Attributes["equipment_prevent"] == 1 ? (int)float.Parse(data.GetGameScriptData("E_Up" + item.upgradeValue + "_Shield")) : 0);
			item.upgradeValue++;
			item.PrepareSave();
			var character = item.equippedCharacter == 0 ? null : ServerCopy(user.GetCharacterInfo(item.equippedCharacter));
			return GSReply.Data(JsonUtility.ToJson(new ResponseCharacterEquipUpgrade { success = true, characterInfo = character, equipmentList = list, cash = cash, item = stone }));
		});
		// Squad change: the server puts the hero into the slot, its auto-cast off, and answers with the whole squad.
		GSStandIn.SetReply("character_squad_change", r =>
		{
			var user = UserDataAccessor.currentUser;
			var result = new ResponseSquadChange { Result = user.squad.ToList(), squadAuto = user.squadAuto.ToList() };
			int slot = System.Convert.ToInt32(r.Attributes["squadSlot"]) - 1;
			result.Result[slot] = (uint)System.Convert.ToInt64(r.Attributes["characterID"]);
			result.squadAuto[slot] = false;
			return GSReply.Data(JsonUtility.ToJson(result));
		});
		// A draw: the shop entry's count of heroes with new ids, one summon exp each, the level up when it fills.
		GSStandIn.SetReply("gatcha_character", r => GSReply.Data(Gatcha(System.Convert.ToInt32(r.Attributes["ShopId"]), UserDataAccessor.currentUser)));
	}

	static string Gatcha(int shopId, UserData user)
	{
		var data = MonoSingleton<DataManager>.Instance;
		uint id = user.characterList.Max(c => c.id);
		var heroes = Enumerable.Range(1, data.GetShopData(shopId).count).Select(n => new CharacterInfo { id = id + (uint)n, dbNum = n, grade = data.GetCharacterData(n).grade, activeSkill = data.GetCharacterData(n).activeSkill[0] }).ToArray();
		double exp = user.gambleExp + heroes.Length, full = data.GetGambleLevelData(user.gambleLevel).exp;
		bool up = exp >= full;
		return JsonUtility.ToJson(new ResponseGatcha { Result = heroes, gambleExp = (int)(up ? exp - full : exp), gambleLevel = user.gambleLevel + (up ? 1 : 0), gambleLevelUp = up });
	}

	static CharacterInfo ServerCopy(CharacterInfo info)
	{
		var copy = new CharacterInfo();
		copy.CopyValue(info);
		copy.PrepareSave();
		return copy;
	}

	static EquipmentInfo ServerCopy(EquipmentInfo info)
	{
		var copy = new EquipmentInfo { id = info.id, dbnumValue = info.dbnumValue, upgradeValue = info.upgradeValue, equippedCharacter = info.equippedCharacter };
		copy.PrepareSave();
		return copy;
	}

	/// <summary>The hand run's player: a new player (named, tutorial done) who also owns a weapon, armour at +5, a ring and three grade-1 upgrade stones.</summary>
	public static void GearedPlayer(UserData user)
	{
		user.nickName = "Player";
		user.tutorialIndex = int.MaxValue;
		foreach (var dbnum in new[] { 1, 2, 3 }) user.AcquireEquipment(dbnum, 0);
		user.equipmentList[1].upgradeValue = 5;
		user.equipmentList[1].PrepareSave();
		user.AcquireItem(new Item { itemDBNum = MonoSingleton<DataManager>.Instance.GetItemData("E_UpStone1").num, count = 3 });
	}

	/// <summary>The sign-in's answer: a new player's profile, as the game makes one, changed as given, and the app's version.</summary>
	public static GSReply SignInReply(Action<UserData> change, string version = null)
	{
		var user = new UserData();
		change(user);
		return GSReply.Data("{\"player_Data\":" + JsonUtility.ToJson(user) + ",\"version\":\"" + (version ?? Application.version) + "\"}");
	}

	static long JsNow => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

	static long ToJs(long ticks) => ticks == 0 ? 0 : new DateTimeOffset(new DateTime(ticks, DateTimeKind.Local)).ToUnixTimeMilliseconds();

	/// <summary>The radar as the server sends it on a new day: the day's raids back, its times in JavaScript milliseconds.</summary>
	static RadarInfo NewDay(RadarInfo radar)
	{
		var day = JsonUtility.FromJson<RadarInfo>(JsonUtility.ToJson(radar));
		day.raidCount = 0;
		day.resetCount = 0;
		day.raidCountResetTime = JsNow;
		day.raidStartTime = ToJs(radar.raidStartTime);
		foreach (var stone in day.stoneInventory) stone.startTime = ToJs(stone.startTime);
		return day;
	}

	static string JsonConvertNextWave(int stage, int wave, int maxStage, int gold, UserData user) =>
		JsonUtility.ToJson(new ResponseNextWave
		{
			currentStage = stage, currentWave = wave, maxStage = maxStage, gainGold = gold.ToString(), acquireMagi = "0",
			modeLevel = user.modeLevel, modeStage = user.modeStage, totalAcquireFeather = user.totalAcquireFeatherValue
		});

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
	/// scene holds several), "reply key json", "error key json", "frames N".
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

	static string lastScene, lastStage, lastSquad, lastMonster, lastHeroes, lastToast, lastGatcha, lastRelics, lastSquadNames, lastHeroScreen, lastHeroStones, lastCharacterScreen, lastRaid, lastWon, lastMagi;
	static string[] lastEquipment = new string[0];

	/// <summary>Prints what a player would see change since the last call.</summary>
	public static void Report()
	{
		var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		if (scene != lastScene) Console.WriteLine("scene: " + (lastScene = scene));
		var user = UserDataAccessor.currentUser;
		var battle = scene == "BattleScene" ? (BattleManager)Engine.FindAll(typeof(BattleManager)).FirstOrDefault() : null;
		if (user != null && battle != null)
		{
			var stage = "stage " + user.currentStageValue + " wave " + user.currentWave + ", gold " + user.gold.ToString("0");
			if (stage != lastStage) Console.WriteLine(lastStage = stage);
			var squad = "squad HP " + battle.playerData.currentHP.ToString("0") + "/" + battle.playerData.maxHP.ToString("0");
			if (squad != lastSquad && Engine.FrameCount % 60 == 0) Console.WriteLine(lastSquad = squad);
			var monster = battle.enemy == null || battle.enemyData.maxHP == 0 ? "no monster" : "monster " + battle._battleUI._monsterUI.textMonsterName.text.Replace("\n", " ") + ", HP " + battle.enemyData.currentHP.ToString("0") + "/" + battle.enemyData.maxHP.ToString("0");
			if (monster != lastMonster && Engine.FrameCount % 60 == 0) Console.WriteLine(lastMonster = monster);
			var heroes = "heroes " + string.Join(", ", user.characterList.Select(c => "#" + c.id + " Lv." + c.levelValue + (c.isLock ? " locked" : "")));
			if (heroes != lastHeroes) Console.WriteLine(lastHeroes = heroes);
			// Gacha: the heroes owned, the summon level, the draw currencies.
			var gatcha = "heroes " + user.characterList.Count + ", summon Lv." + user.gambleLevel + " exp " + user.gambleExp + ", ruby " + user.cashValue + ", magi " + user.magi.ToString("0") + ", tickets " + user.normalTicketValue + "/" + user.eliteTicketValue;
			if (gatcha != lastGatcha) Console.WriteLine(lastGatcha = gatcha);
			var names = "squad: " + string.Join(", ", user.squad.Select((id, i) => id == 0 ? null : (i + 1) + " " + MonoSingleton<DataManager>.Instance.GetCharacterData(user.GetCharacterInfo(id).dbNum).name + " #" + id).Where(n => n != null));
			if (names != lastSquadNames) Console.WriteLine(lastSquadNames = names);
			var detail = battle._battleUI.characterInfoUI.detailUI;
			var heroScreen = detail.gameObject.activeInHierarchy ? "hero screen: " + detail.textName.text + ", Lv " + detail.textLevel.text + ", attack " + detail.textAtkValue.text + ", " + detail.nodeSkillContent.transform.childCount + " skills" : null;
			if (heroScreen != lastHeroScreen && (lastHeroScreen = heroScreen) != null) Console.WriteLine(heroScreen);
			// Relics: the relic screen's balances, costs and rows, and its toast, while the relic tab is open.
			var relicUI = (RelicUI)Engine.FindAll(typeof(RelicUI)).FirstOrDefault();
			var relics = relicUI == null ? null : "relics: points " + relicUI.textRelicPoint.text + ", pieces " + relicUI.textRelicPiece.text + ", ruby " + user.cashValue
				+ ", draw " + relicUI.textGatchaCost.text + ", reset all " + relicUI.textResetAllCost.text
				+ string.Concat(Engine.FindAll(typeof(RelicListItem)).Cast<RelicListItem>().Select(r => "; " + r.textName.text + " " + r.textLock.text + " " + r.textBtnName.text + " " + r.textCost.text))
				+ (battle._battleUI.toast.gameObject.activeSelf ? " [" + battle._battleUI.toast.textString.text + "]" : "");
			if (relics != lastRelics) Console.WriteLine((lastRelics = relics) ?? "relics closed");
			// Hero upgrade, promotion and soul reset: the heroes, the stones, ruby and soul.
			var stones = new[] { "UpStone", "GradeStone" }.Select(s => s + " " + (user.GetItem(MonoSingleton<DataManager>.Instance.GetItemData(s).num)?.count ?? 0));
			var heroStones = "heroes " + string.Join(", ", user.characterList.Select(c => "#" + c.id + " grade " + c.grade + " +" + c.upgrade + " soul Lv." + c.soulLevelValue))
				+ "; " + string.Join(", ", stones) + ", ruby " + user.cashValue + ", soul " + user.magi.ToString("0");
			if (heroStones != lastHeroStones) Console.WriteLine(lastHeroStones = heroStones);
			var info = battle._battleUI.characterInfoUI;
			var screen = info.upgradeUI.gameObject.activeInHierarchy ? "upgrade: " + info.upgradeUI.textUpgradeRate.text + ", stones " + info.upgradeUI.textUpgradeItemCount.text + ", materials " + info.upgradeUI.textSelectedCount.text
				: info.promotionUI.gameObject.activeInHierarchy ? "promotion: gauge " + info.promotionUI.expGageUI.gageValue.text + ", stones " + info.promotionUI.textPromotionItemCount.text + ", materials " + info.promotionUI.textSelectedCount.text + (info.promotionUI.btnPromotion.gameObject.activeSelf ? ", promote" : ", feed")
				: info.popupSoulReset.gameObject.activeInHierarchy ? "soul reset: soul returned " + info.popupSoulReset.textGainSoul.text : null;
			if (screen != lastCharacterScreen && (lastCharacterScreen = screen) != null) Console.WriteLine(screen);
			// Raids and stones: the radar, the day's raids, the boss slots, the stones, magi and ruby.
			var radar = user.radarInfo;
			var raid = radar == null ? "raid: no radar" : "raid: radar Lv" + radar.radarLevel + " exp " + radar.radarExp + ", raids " + radar.raidCount + " resets " + radar.resetCount
				+ ", bosses " + string.Join(",", radar.raidBoss) + ", stones " + string.Join(",", radar.stoneInventory.Select(s => s.stoneDBNum + "x" + s.count + "@" + s.slotIndex))
				+ " of " + radar.stoneInventoryCapacity + ", slots Lv" + string.Join(",", radar.stoneSlotLevel) + ", magi " + user.magi + ", ruby " + user.cashValue + (battle.IsBossRaid() ? ", fighting raid " + battle.selectedRaidIndex : "");
			if (raid != lastRaid) Console.WriteLine(lastRaid = raid);
			var won = battle._battleUI.raidResultPopup.gameObject.activeSelf ? "raid won: " + battle._battleUI.raidResultPopup.textDesc2.text : null;
			if (won != lastWon && (lastWon = won) != null) Console.WriteLine(won);
			var stoneScreen = battle._battleUI._raidUI.stoneManagementUI;
			if (stoneScreen.gameObject.activeInHierarchy && stoneScreen.textMagi.text != lastMagi && Engine.FrameCount % 60 == 0) Console.WriteLine("stone screen: magi " + (lastMagi = stoneScreen.textMagi.text) + ", stored " + stoneScreen.textStoneInventoryCount.text);
			// Toasts; the hero screen's stats and the equipment screen with its item and upgrade popups.
			var toast = battle._battleUI.toast.gameObject.activeSelf ? battle._battleUI.toast.textString.text : null;
			if (toast != null && toast != lastToast) Console.WriteLine("toast: " + toast);
			lastToast = toast;
			var hero = battle._battleUI.characterInfoUI;
			var equipment = hero.gameObject.activeSelf ? EquipmentText(hero).Split('\n') : new string[0];
			foreach (var line in equipment.Except(lastEquipment)) Console.WriteLine(line);
			lastEquipment = equipment;
		}
	}

	static string EquipmentText(CharacterInfoUI hero)
	{
		var d = hero.detailUI;
		var text = "hero: attack " + d.textAtkValue.text + ", AC " + d.textAcValue.text + ", MR " + d.textMrValue.text + ", HP " + d.textHpValue.text;
		var ui = hero.equipmentUI;
		if (!ui.gameObject.activeSelf) return text;
		text += "\nequipment: " + string.Join(", ", Enumerable.Range(0, 6).Select(i => ui.textPartname[i].text + " "
			+ (ui.nodeLimit[i].activeSelf ? ui.textLimit[i].text : ui.imageEquipment[i].gameObject.activeSelf ? ui.textUpgrade[i].text : "empty")))
			+ "; list: " + string.Join(", ", ui.equipmentList.Where(e => e.gameObject.activeSelf).Select(e => "#" + e.GetID() + " " + e.textUpgrade.text));
		var info = ui.infoPopup;
		if (info.gameObject.activeSelf)
			text += "\nitem: " + info.textName.text + " (" + info.textGrade.text + ", " + info.textAvailable.text + "), attack " + info.textAttack.text + ", AC "
				+ info.textAC.text + ", MR " + info.textMR.text + ", HP " + info.textHP.text + " [" + info.textEquip.text + "]";
		var up = info.popupUpgrade;
		if (up.gameObject.activeInHierarchy)
			text += "\nupgrade: " + up.textNamePrev.text + " -> " + up.textNameNext.text + ", " + up.textStatPrev.text + " -> " + up.textStatNext.text
				+ ", stone " + up.textUpgradeItemCount.text + ", protection " + up.textPreventPrice.text + " ruby" + (up.togglePrevent.isOn ? " (on)" : "") + ", ruby " + UserDataAccessor.currentUser.cashValue;
		if (up.nodeResult.activeInHierarchy)
			text += "\nresult: " + up.textResult.text + " " + up.textResultName.text + " " + up.textResultStat.text
				+ (up.textResultFailDescription.gameObject.activeSelf ? " " + up.textResultFailDescription.text : "");
		return text;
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

	public static void Main()
	{
		Boot();
		// Equipment: the hand run's player owns gear to equip and upgrade.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => SignInReply(GearedPlayer));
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
