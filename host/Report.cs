// What the start prints: what a player would see change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// Last text shown for each topic, kept across Report calls; a stored null means the topic was
	/// off screen, so when the same text comes back it prints again.
	/// </summary>
	static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

	/// <summary>Prints a line when what it says has changed since it was last shown; null means it is off screen.</summary>
	static void Show(string topic, string text)
	{
		// A topic never shown leaves before null, so its first non-null text always prints.
		// Example: "toast: Saved", then null, then "toast: Saved" prints twice, while two calls in
		// a row with the same text print once.
		shown.TryGetValue(topic, out var before);
		if (text != before && text != null) Console.WriteLine(text);
		// Stored even when null, so closing a screen resets its topic; without this, a reopened
		// screen with unchanged text would stay silent.
		shown[topic] = text;
	}

	/// <summary>Prints what a player would see change since the last call.</summary>
	public static void Report()
	{
		var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		// Read on every call but printed only when the active scene changes.
		Show("scene", "scene: " + scene);
		var user = UserDataAccessor.currentUser;
		// The battle manager is only sought in the scene named BattleScene; elsewhere, or when
		// Engine.FindAll returns none, battle is null and only the scene line prints.
		var battle = scene == "BattleScene" ? (BattleManager)Engine.FindAll(typeof(BattleManager)).FirstOrDefault() : null;
		if (user != null && battle != null)
		{
			// Format "0" rounds gold to a whole number, so 1234.6 shows as 1235 and a change that
			// rounds to the same number prints nothing.
			var stage = "stage " + user.currentStageValue + " wave " + user.currentWave + ", gold " + user.gold.ToString("0");
			Show("stage", stage);
			var squad = "squad HP " + battle.playerData.currentHP.ToString("0") + "/" + battle.playerData.maxHP.ToString("0");
			// Sampled only on frames whose count divides by 60, so HP that changes every frame
			// prints at most once per 60 frames; between samples the topic keeps its last value.
			if (Engine.FrameCount % 60 == 0) Show("squad", squad);
			// A missing enemy or a max HP of 0 gives "no monster" instead of a 0/0 line; newlines
			// in the name become spaces to keep one line per topic.
			var monster = battle.enemy == null || battle.enemyData.maxHP == 0 ? "no monster" : "monster " + battle._battleUI._monsterUI.textMonsterName.text.Replace("\n", " ") + ", HP " + battle.enemyData.currentHP.ToString("0") + "/" + battle.enemyData.maxHP.ToString("0");
			if (Engine.FrameCount % 60 == 0) Show("monster", monster);
			// The heroes owned (level, grade, upgrade, soul level, lock) and what the player holds.
			Show("heroes", "heroes " + string.Join(", ", user.characterList.Select(c => "#" + c.id + " Lv." + c.levelValue + " grade " + c.grade + " +" + c.upgrade + " soul Lv." + c.soulLevelValue + (c.isLock ? " locked" : ""))));
			// Each stone name is turned into its item number through the item table, then the held
			// count is read; when GetItem gives null the count shows as 0, e.g. "UpStone 0".
			var stones = new[] { "UpStone", "GradeStone" }.Select(s => s + " " + (user.GetItem(MonoSingleton<DataManager>.Instance.GetItemData(s).num)?.count ?? 0));
			Show("wallet", "ruby " + user.cashValue + ", magi " + user.magi.ToString("0") + ", tickets " + user.normalTicketValue + "/" + user.eliteTicketValue
				+ ", summon Lv." + user.gambleLevel + " exp " + user.gambleExp + ", " + string.Join(", ", stones));
			// A slot id of 0 is an empty slot and is dropped, but numbering keeps the slot
			// position: squad [5, 0, 9] gives "1 name #5, 3 name #9".
			var names = "squad: " + string.Join(", ", user.squad.Select((id, i) => id == 0 ? null : (i + 1) + " " + MonoSingleton<DataManager>.Instance.GetCharacterData(user.GetCharacterInfo(id).dbNum).name + " #" + id).Where(n => n != null));
			Show("squad names", names);
			var detail = battle._battleUI.characterInfoUI.detailUI;
			// Null while the hero detail panel is not active in the hierarchy, which marks the
			// topic off screen.
			var heroScreen = detail.gameObject.activeInHierarchy ? "hero screen: " + detail.textName.text + ", Lv " + detail.textLevel.text + ", attack " + detail.textAtkValue.text + ", " + detail.nodeSkillContent.transform.childCount + " skills" : null;
			Show("hero screen", heroScreen);
			// Relics: the relic screen's balances, costs and rows, and its toast, while the relic tab is open.
			var relicUI = (RelicUI)Engine.FindAll(typeof(RelicUI)).FirstOrDefault();
			// One "; name lock button cost" part is added for each RelicListItem, in the order
			// FindAll returns them.
			var relics = relicUI == null ? null : "relics: points " + relicUI.textRelicPoint.text + ", pieces " + relicUI.textRelicPiece.text + ", ruby " + user.cashValue
				+ ", draw " + relicUI.textGatchaCost.text + ", reset all " + relicUI.textResetAllCost.text
				+ string.Concat(Engine.FindAll(typeof(RelicListItem)).Cast<RelicListItem>().Select(r => "; " + r.textName.text + " " + r.textLock.text + " " + r.textBtnName.text + " " + r.textCost.text))
;
			Show("relics", relics);
			// Hero upgrade, promotion and soul reset.
			var info = battle._battleUI.characterInfoUI;
			// Takes the first open panel in the order upgrade, promotion, soul reset, or null when
			// none is open; the promotion line ends in "promote" when its button is shown and in
			// "feed" otherwise.
			var screen = info.upgradeUI.gameObject.activeInHierarchy ? "upgrade: " + info.upgradeUI.textUpgradeRate.text + ", stones " + info.upgradeUI.textUpgradeItemCount.text + ", materials " + info.upgradeUI.textSelectedCount.text
				: info.promotionUI.gameObject.activeInHierarchy ? "promotion: gauge " + info.promotionUI.expGageUI.gageValue.text + ", stones " + info.promotionUI.textPromotionItemCount.text + ", materials " + info.promotionUI.textSelectedCount.text + (info.promotionUI.btnPromotion.gameObject.activeSelf ? ", promote" : ", feed")
				: info.popupSoulReset.gameObject.activeInHierarchy ? "soul reset: soul returned " + info.popupSoulReset.textGainSoul.text : null;
			Show("character screen", screen);
			// Raids and stones: the radar, the day's raids, the boss slots, the stones, magi and ruby.
			var radar = user.radarInfo;
			// Without radar info the line is fixed; otherwise each stone reads number x count @
			// slot, so stone 3 held twice in slot 1 reads "3x2@1", and the raid index is added
			// only during a boss raid.
			var raid = radar == null ? "raid: no radar" : "raid: radar Lv" + radar.radarLevel + " exp " + radar.radarExp + ", raids " + radar.raidCount + " resets " + radar.resetCount
				+ ", bosses " + string.Join(",", radar.raidBoss) + ", stones " + string.Join(",", radar.stoneInventory.Select(s => s.stoneDBNum + "x" + s.count + "@" + s.slotIndex))
				+ " of " + radar.stoneInventoryCapacity + ", slots Lv" + string.Join(",", radar.stoneSlotLevel) + (battle.IsBossRaid() ? ", fighting raid " + battle.selectedRaidIndex : "");
			Show("raid", raid);
			// Uses activeSelf, so it follows the popup's own flag even while a parent is hidden.
			var won = battle._battleUI.raidResultPopup.gameObject.activeSelf ? "raid won: " + battle._battleUI.raidResultPopup.textDesc2.text : null;
			Show("raid won", won);
			var stoneScreen = battle._battleUI._raidUI.stoneManagementUI;
			// Sampled once every 60 frames, like squad HP.
			if (Engine.FrameCount % 60 == 0) Show("stone screen", stoneScreen.gameObject.activeInHierarchy ? "stone screen: magi " + stoneScreen.textMagi.text + ", stored " + stoneScreen.textStoneInventoryCount.text : null);
			// Toasts; the hero screen's stats and the equipment screen with its item and upgrade popups.
			Show("toast", battle._battleUI.toast.gameObject.activeSelf ? "toast: " + battle._battleUI.toast.textString.text : null);
			var hero = battle._battleUI.characterInfoUI;
			// With the character info UI inactive there are no lines, so all five equipment topics
			// below become null.
			var equipment = hero.gameObject.activeSelf ? EquipmentText(hero).Split('\n') : new string[0];
			// Lines map to five fixed topics by position, and missing ones get null; if a middle
			// section such as the item popup closes, later lines shift up and reprint under a
			// lower topic.
			for (int i = 0; i < 5; i++) Show("equipment " + i, i < equipment.Length ? equipment[i] : null);
			// Forgotten dungeon and side-dungeon bosses: the floors, the relic balances, the screens and result popups.
			var ui = battle._battleUI;
			var dungeon = user.forgottenDungeonInfo;
			// The stage text is added only while the battle state is BattleForgottenDungeon or
			// BattleBifBoss.
			Show("dungeon", "dungeon: floor " + dungeon.currentFloorValue + " best " + dungeon.maxFloorValue + " resets " + dungeon.resetCountValue + ", relic points " + user.relicPointValue + " pieces " + user.relicPieceValue
				+ (battle.state == BattleState.BattleForgottenDungeon || battle.state == BattleState.BattleBifBoss ? ", fighting " + ui._stageInfoUI.textStage.text : ""));
			var fd = ui.forgottenDungeonUI;
			// Newlines in the reset text become spaces; the line says "sweep locked" while the
			// lock image is shown and "sweep" otherwise.
			Show("dungeon screen", fd.gameObject.activeSelf ? "dungeon screen: " + fd.textCurrentFloor.text + ", " + fd.textRecordFloor.text + ", " + fd.textLevel.text + ", reset " + fd.textInitFree.text.Replace("\n", " ") + (fd.imageSweepLock.gameObject.activeSelf ? ", sweep locked" : ", sweep") : null);
			var cleared = ui.forgottenDungeonResultPopup;
			Show("dungeon won", cleared.gameObject.activeSelf ? "dungeon won: " + cleared.textTitle.text + " points " + cleared.textRelicPoint.text + " pieces " + cleared.textRelicPiece.text : null);
			var sweep = fd.resultPopup;
			Show("dungeon sweep", sweep.gameObject.activeInHierarchy ? "sweep: " + sweep.textDescription.text + ", points " + sweep.textGainRelicPoint.text + " pieces " + sweep.textGainPiece.text
				+ string.Concat(Enumerable.Range(0, sweep.nodeDrop.Count).Where(i => sweep.nodeDrop[i].activeSelf).Select(i => ", item " + (i + 1) + " x" + sweep.textDrop[i].text)) : null);
			Show("bif found", ui.bifFindPopup.gameObject.activeSelf ? "found: " + ui.bifFindPopup.textTitle.text : null);
			// "(none found)" marks entries whose challenge button is not interactable.
			Show("bif screen", ui.bifAriaUI.gameObject.activeSelf ? "side dungeon: " + string.Join(", ", ui.bifAriaUI.slaveList.Select(s => s.textName.text + " " + s.textChallengeCount.text + (s.btnChallenge.interactable ? "" : " (none found)"))) : null);
			Show("bif won", ui.bifResultPopup.gameObject.activeSelf ? "side boss won: " + ui.bifResultPopup.textTitle.text + " " + ui.bifResultPopup.textDescription.text : null);
			// Rebirth: feathers, wings and play mode; the rebirth screen with its auto-rebirth panel, and the play mode screen.
			if (Engine.FrameCount % 60 == 0) Show("feathers", "feathers " + user.feather.ToString("0") + "/" + battle.GetMaxFeather() + ", wing Lv" + user.wingLevel + ", feather passive Lv" + user.featherPassiveLevel
				+ " exp " + user.featherPassiveLevelExp + ", mode " + user.modeIndex + " Lv" + user.modeLevel + " at " + user.modeStage);
			var rebirth = battle._battleUI.rebirthUI;
			// Three outcomes: null while the rebirth UI is hidden, a fixed line while its
			// animation node is active, and otherwise the full cost line, with ", locked" when the
			// rebirth button is not interactable.
			Show("rebirth", !rebirth.gameObject.activeInHierarchy ? null : rebirth.nodeAnimation.activeSelf ? "rebirth: animation" : "rebirth: feathers " + rebirth.textFeatherCount.text
				+ ", gain magi " + rebirth.textGainMagi.text + ", wing " + rebirth.textUpgradeLv.text + " for " + rebirth.textUpgradeMagi.text + " magi (x10 " + rebirth.textUpgradeMagi10.text
				+ "), ruby rebirth " + rebirth.textRebirthCash.text + (rebirth.btnRebirth.interactable ? "" : ", locked"));
			var auto = rebirth.autoRebirthUI;
			// The stage number is built from three digit fields with the highest at index 2:
			// textNum holding "5", "2", "1" at 0, 1, 2 gives stage 125.
			Show("auto rebirth", auto.gameObject.activeInHierarchy ? "auto rebirth: stage " + auto.textNum[2].text + auto.textNum[1].text + auto.textNum[0].text + ", " + auto.textDescription2.text
				+ " skill " + user.autoRebirthInfo.selectedIndex : null);
			var mode = battle._battleUI.playModeUI;
			// Each skill text is paired by index with nodeEnable; the magi note is added only
			// while the info node is shown.
			Show("play mode", mode.gameObject.activeInHierarchy ? "play mode: " + mode.textTitle.text + ", progress " + mode.gage.gageValue.text + ", "
				+ string.Join(", ", mode.textSkill.Select((t, i) => t.text + (mode.nodeEnable[i].gameObject.activeSelf ? " (on)" : ""))) + (mode.nodeInfo.activeSelf ? "; magi earned " + mode.textInfoAcquireMagi.text : "") : null);
			// Shop: the rows, the buy, shortage and potion popups, the purchase buffs shown and their panel, the reward popups.
			var shop = battle._battleUI._shopUI;
			// Every 60 frames, each child of the shop content is read through its Text component,
			// newlines become spaces, and rows are joined with "; ".
			if (Engine.FrameCount % 60 == 0) Show("shop", shop.gameObject.activeSelf ? "shop: " + string.Join("; ", Enumerable.Range(0, shop.nodeContent.transform.childCount).Select(i => shop.nodeContent.transform.GetChild(i).GetComponent<UnityEngine.UI.Text>().text.Replace("\n", " "))) : null);
			var buy = shop.popupBuyItem;
			// The failure title and description are added in brackets only while the fail node is
			// shown.
			Show("buy", buy.gameObject.activeSelf ? "buy: " + buy.textTitle.text + ", " + buy.textCost.text + (buy.nodeFail.activeSelf ? " [" + buy.textFailTitle.text + ": " + buy.textFailDescription.text + "]" : "") : null);
			Show("shortage", shop.popupShortageCost.gameObject.activeSelf ? "shortage: " + shop.popupShortageCost.textDescription.text : null);
			var potion = (PopupBuyPotion)Engine.FindAll(typeof(PopupBuyPotion)).FirstOrDefault();
			// Null when no PopupBuyPotion is found; the amount step labels are joined with spaces.
			Show("potion", potion != null ? "potion: " + potion.textName.text + ", " + potion.textDescription.text + ", " + potion.textAmount.text + ", steps " + string.Join(" ", potion.textAmountControl.Select(t => t.text)) : null);
			var summary = battle._battleUI._summaryUI;
			// Names the buff buttons that are active, then the auto flag and the current
			// Time.timeScale, e.g. "speed x2".
			Show("buffs", "buffs:" + string.Concat(new[] { summary.btnBuffTap, summary.btnBuffGold, summary.btnBuffPremium, summary.btnBuffVIP }.Where(b => b.gameObject.activeSelf).Select(b => " " + b.name))
				+ (battle.autoBuff ? ", auto-tapping" : "") + ", speed x" + Time.timeScale);
			Show("buff panel", summary.nodeBuffExplain.activeSelf ? "buff panel: " + summary.textShopBuffTitle.text + " " + summary.textShopBuffTime.text : null);
			var reward = battle._battleUI.rewardReceivePopup;
			Show("reward", reward.gameObject.activeSelf ? "reward: " + reward.textCouponReward.text + " " + reward.textCouponRewardCount.text : null);
			// Options: the setting, the coupon panel and its reward, the language prompt; the retry and quit popups.
			var option = battle._battleUI.optionUI;
			var set = user.setting;
			// Null while the options UI is closed; the 30 fps setting is shown beside
			// Application.targetFrameRate, and the coupon, reward and language notes are added
			// only while their nodes are shown.
			Show("options", !option.gameObject.activeSelf ? null : "options: music " + set.bgSound + ", sound " + set.effectSound + ", effects " + set.visualEffect + ", skill effects "
				+ set.skillEffect + ", 30 fps " + set.frameDown + " (" + Application.targetFrameRate + " fps), label " + option.textCoupon.text
				+ (option.nodeCoupon.activeSelf ? "; coupon: " + option.textCouponDescription.text : "") + (option.nodeCouponReward.activeSelf ? "; reward " + option.textCouponRewardCount.text : "")
				+ (option.nodeLanguageRestart.activeSelf ? "; restart for the language" : ""));
			var retry = (PopupRetry)Engine.FindAll(typeof(PopupRetry)).FirstOrDefault();
			// Null when no PopupRetry is found.
			Show("retry", retry == null ? null : "retry popup: " + retry.textStatus.text);
			Show("quit", battle._battleUI._popupToMain.gameObject.activeSelf ? "quit popup: " + battle._battleUI._popupToMain.textConfirm.text + " / " + battle._battleUI._popupToMain.textCancel.text : null);
			// Called only inside the user and battle check, so these topics also stop updating
			// outside battle.
			ShowIssue20(battle, user);
		}
	}

	/// <summary>Story, tutorial (each step once typed), chat, achievements, the town view, the death popup, server popups and time.</summary>
	static void ShowIssue20(BattleManager battle, UserData user)
	{
		var ui = battle._battleUI;
		Show("story", ui.storyUI.gameObject.activeSelf ? "story: " + ui.storyUI.textStory.text : null);
		var tutorial = ui.tutorialManager;
		// True only once the shown text equals the table's description for the current step, so a
		// step still being typed out prints nothing and the full text prints once; && makes sure
		// the index is above 0 and exists before GetTutorialData is read.
		bool typed = tutorial.gameObject.activeSelf && MonoSingleton<DataManager>.Instance.ExistTutorial(user.tutorialIndex) && user.tutorialIndex > 0
			&& tutorial.textDescription.text == MonoSingleton<DataManager>.Instance.GetTutorialData(user.tutorialIndex).desription;
		Show("tutorial", typed ? "tutorial " + user.tutorialIndex + ": " + tutorial.textDescription.text : null);
		// An empty one-line chat counts as off screen.
		Show("chat", ui.chatUI.textChatOneLine.text == "" ? null : "chat: " + ui.chatUI.textChatOneLine.text + (ui.chatUI.nodeLarge.activeSelf ? " (large)" : ""));
		// Never null, so every switch between on and off prints.
		Show("achievement notice", "achievement notice " + (ui.imageAchievementNotice.gameObject.activeSelf ? "on" : "off")); // a claim turns it off
		var a = ui.achievementUI;
		// Progress and completion nodes are read at the same index as each name.
		Show("achievements", a.gameObject.activeSelf ? "achievements: " + string.Join(", ", a.textName.Select((t, i) => t.text + " " + a.textProgress[i].text + (a.nodeComplete[i].activeSelf ? " done" : ""))) : null);
		var game = (GameManager)Engine.FindAll(typeof(GameManager)).FirstOrDefault();
		// Null when no GameManager is found; otherwise the view is town or battle, depending on
		// whether the town node is active.
		Show("view", game == null ? null : "view: " + (game.nodeTownScene.activeSelf ? "town" : "battle") + ", stage " + user.currentStageValue);
		var zone = (ZoneInfoUI)Engine.FindAll(typeof(ZoneInfoUI)).FirstOrDefault();
		// Counts only drops whose objects are active, and adds ", reward ready" while the receive
		// button is interactable.
		Show("zone", zone == null ? null : "zone: " + zone.textGagePercent.text + ", drops " + zone.dropList.Count(d => d.gameObject.activeSelf) + (zone.btnReceiveReward.interactable ? ", reward ready" : ""));
		var last = (PopupToLastField)Engine.FindAll(typeof(PopupToLastField)).FirstOrDefault();
		// Sampled every 60 frames; "(waiting)" is added while the confirm button is not
		// interactable.
		if (Engine.FrameCount % 60 == 0) Show("last field", last == null ? null : "back to " + last.textLastFieldName.text.Replace("\n", " ") + (last.btnConfirm.interactable ? "" : " (waiting)"));
		var dead = ui._popupDead;
		Show("dead", dead.gameObject.activeSelf ? "death popup: " + (dead.nodeRevival.activeSelf ? "revival" : "dead") : null);
		// Only one popup is reported, checked in the order maintenance, update, notice, each with
		// the battle state.
		Show("server", ui.popupServerCheck.activeSelf ? "maintenance popup, battle " + battle.state : ui.popupUpdate.activeSelf ? "update popup, battle " + battle.state
			: ui.notiPopup.gameObject.activeSelf ? "notice: " + ui.notiPopup.textDescription.text + ", battle " + battle.state : null);
		// Only the date is printed, so this topic prints when the server day changes.
		Show("time", "server day " + TimeManager.Instance.GetTime().ToString("yyyy-MM-dd"));
	}

	/// <summary>
	/// Builds up to five newline-separated sections: hero stats always, then equipment, item popup,
	/// upgrade popup and upgrade result as each is open; Report splits them into the equipment
	/// topics.
	/// </summary>
	static string EquipmentText(CharacterInfoUI hero)
	{
		var d = hero.detailUI;
		var text = "hero: attack " + d.textAtkValue.text + ", AC " + d.textAcValue.text + ", MR " + d.textMrValue.text + ", HP " + d.textHpValue.text;
		var ui = hero.equipmentUI;
		// With the equipment UI closed only the stats line is returned, which leaves the other
		// equipment topics null.
		if (!ui.gameObject.activeSelf) return text;
		// Six part slots: a slot shows its limit text when the limit node is active, else its
		// upgrade text when an item image is shown, else "empty"; the list part names only active
		// entries.
		text += "\nequipment: " + string.Join(", ", Enumerable.Range(0, 6).Select(i => ui.textPartname[i].text + " "
			+ (ui.nodeLimit[i].activeSelf ? ui.textLimit[i].text : ui.imageEquipment[i].gameObject.activeSelf ? ui.textUpgrade[i].text : "empty")))
			+ "; list: " + string.Join(", ", ui.equipmentList.Where(e => e.gameObject.activeSelf).Select(e => "#" + e.GetID() + " " + e.textUpgrade.text));
		var info = ui.infoPopup;
		if (info.gameObject.activeSelf)
			text += "\nitem: " + info.textName.text + " (" + info.textGrade.text + ", " + info.textAvailable.text + "), attack " + info.textAttack.text + ", AC "
				+ info.textAC.text + ", MR " + info.textMR.text + ", HP " + info.textHP.text + " [" + info.textEquip.text + "]";
		var up = info.popupUpgrade;
		// Counts only when the upgrade popup and its parents are shown; the ruby balance is read
		// from the current user.
		if (up.gameObject.activeInHierarchy)
			text += "\nupgrade: " + up.textNamePrev.text + " -> " + up.textNameNext.text + ", " + up.textStatPrev.text + " -> " + up.textStatNext.text
				+ ", stone " + up.textUpgradeItemCount.text + ", protection " + up.textPreventPrice.text + " ruby" + (up.togglePrevent.isOn ? " (on)" : "") + ", ruby " + UserDataAccessor.currentUser.cashValue;
		// The result section is checked on its own, so it can follow the upgrade section in the
		// same text.
		if (up.nodeResult.activeInHierarchy)
			text += "\nresult: " + up.textResult.text + " " + up.textResultName.text + " " + up.textResultStat.text
				+ (up.textResultFailDescription.gameObject.activeSelf ? " " + up.textResultFailDescription.text : "");
		return text;
	}
}
