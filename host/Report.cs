// What the start prints: what a player would see change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

	/// <summary>Prints a line when what it says has changed since it was last shown; null means it is off screen.</summary>
	static void Show(string topic, string text)
	{
		shown.TryGetValue(topic, out var before);
		if (text != before && text != null) Console.WriteLine(text);
		shown[topic] = text;
	}

	/// <summary>Prints what a player would see change since the last call.</summary>
	public static void Report()
	{
		var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		Show("scene", "scene: " + scene);
		var user = UserDataAccessor.currentUser;
		var battle = scene == "BattleScene" ? (BattleManager)Engine.FindAll(typeof(BattleManager)).FirstOrDefault() : null;
		if (user != null && battle != null)
		{
			var stage = "stage " + user.currentStageValue + " wave " + user.currentWave + ", gold " + user.gold.ToString("0");
			Show("stage", stage);
			var squad = "squad HP " + battle.playerData.currentHP.ToString("0") + "/" + battle.playerData.maxHP.ToString("0");
			if (Engine.FrameCount % 60 == 0) Show("squad", squad);
			var monster = battle.enemy == null || battle.enemyData.maxHP == 0 ? "no monster" : "monster " + battle._battleUI._monsterUI.textMonsterName.text.Replace("\n", " ") + ", HP " + battle.enemyData.currentHP.ToString("0") + "/" + battle.enemyData.maxHP.ToString("0");
			if (Engine.FrameCount % 60 == 0) Show("monster", monster);
			// The heroes owned (level, grade, upgrade, soul level, lock) and what the player holds.
			Show("heroes", "heroes " + string.Join(", ", user.characterList.Select(c => "#" + c.id + " Lv." + c.levelValue + " grade " + c.grade + " +" + c.upgrade + " soul Lv." + c.soulLevelValue + (c.isLock ? " locked" : ""))));
			var stones = new[] { "UpStone", "GradeStone" }.Select(s => s + " " + (user.GetItem(MonoSingleton<DataManager>.Instance.GetItemData(s).num)?.count ?? 0));
			Show("wallet", "ruby " + user.cashValue + ", magi " + user.magi.ToString("0") + ", tickets " + user.normalTicketValue + "/" + user.eliteTicketValue
				+ ", summon Lv." + user.gambleLevel + " exp " + user.gambleExp + ", " + string.Join(", ", stones));
			var names = "squad: " + string.Join(", ", user.squad.Select((id, i) => id == 0 ? null : (i + 1) + " " + MonoSingleton<DataManager>.Instance.GetCharacterData(user.GetCharacterInfo(id).dbNum).name + " #" + id).Where(n => n != null));
			Show("squad names", names);
			var detail = battle._battleUI.characterInfoUI.detailUI;
			var heroScreen = detail.gameObject.activeInHierarchy ? "hero screen: " + detail.textName.text + ", Lv " + detail.textLevel.text + ", attack " + detail.textAtkValue.text + ", " + detail.nodeSkillContent.transform.childCount + " skills" : null;
			Show("hero screen", heroScreen);
			// Relics: the relic screen's balances, costs and rows, and its toast, while the relic tab is open.
			var relicUI = (RelicUI)Engine.FindAll(typeof(RelicUI)).FirstOrDefault();
			var relics = relicUI == null ? null : "relics: points " + relicUI.textRelicPoint.text + ", pieces " + relicUI.textRelicPiece.text + ", ruby " + user.cashValue
				+ ", draw " + relicUI.textGatchaCost.text + ", reset all " + relicUI.textResetAllCost.text
				+ string.Concat(Engine.FindAll(typeof(RelicListItem)).Cast<RelicListItem>().Select(r => "; " + r.textName.text + " " + r.textLock.text + " " + r.textBtnName.text + " " + r.textCost.text))
;
			Show("relics", relics);
			// Hero upgrade, promotion and soul reset.
			var info = battle._battleUI.characterInfoUI;
			var screen = info.upgradeUI.gameObject.activeInHierarchy ? "upgrade: " + info.upgradeUI.textUpgradeRate.text + ", stones " + info.upgradeUI.textUpgradeItemCount.text + ", materials " + info.upgradeUI.textSelectedCount.text
				: info.promotionUI.gameObject.activeInHierarchy ? "promotion: gauge " + info.promotionUI.expGageUI.gageValue.text + ", stones " + info.promotionUI.textPromotionItemCount.text + ", materials " + info.promotionUI.textSelectedCount.text + (info.promotionUI.btnPromotion.gameObject.activeSelf ? ", promote" : ", feed")
				: info.popupSoulReset.gameObject.activeInHierarchy ? "soul reset: soul returned " + info.popupSoulReset.textGainSoul.text : null;
			Show("character screen", screen);
			// Raids and stones: the radar, the day's raids, the boss slots, the stones, magi and ruby.
			var radar = user.radarInfo;
			var raid = radar == null ? "raid: no radar" : "raid: radar Lv" + radar.radarLevel + " exp " + radar.radarExp + ", raids " + radar.raidCount + " resets " + radar.resetCount
				+ ", bosses " + string.Join(",", radar.raidBoss) + ", stones " + string.Join(",", radar.stoneInventory.Select(s => s.stoneDBNum + "x" + s.count + "@" + s.slotIndex))
				+ " of " + radar.stoneInventoryCapacity + ", slots Lv" + string.Join(",", radar.stoneSlotLevel) + (battle.IsBossRaid() ? ", fighting raid " + battle.selectedRaidIndex : "");
			Show("raid", raid);
			var won = battle._battleUI.raidResultPopup.gameObject.activeSelf ? "raid won: " + battle._battleUI.raidResultPopup.textDesc2.text : null;
			Show("raid won", won);
			var stoneScreen = battle._battleUI._raidUI.stoneManagementUI;
			if (Engine.FrameCount % 60 == 0) Show("stone screen", stoneScreen.gameObject.activeInHierarchy ? "stone screen: magi " + stoneScreen.textMagi.text + ", stored " + stoneScreen.textStoneInventoryCount.text : null);
			// Toasts; the hero screen's stats and the equipment screen with its item and upgrade popups.
			Show("toast", battle._battleUI.toast.gameObject.activeSelf ? "toast: " + battle._battleUI.toast.textString.text : null);
			var hero = battle._battleUI.characterInfoUI;
			var equipment = hero.gameObject.activeSelf ? EquipmentText(hero).Split('\n') : new string[0];
			for (int i = 0; i < 5; i++) Show("equipment " + i, i < equipment.Length ? equipment[i] : null);
			ShowIssue20(battle, user);
		}
	}

	/// <summary>Story, tutorial (each step once typed), chat, achievements, the town view, the death popup, server popups and time.</summary>
	static void ShowIssue20(BattleManager battle, UserData user)
	{
		var ui = battle._battleUI;
		Show("story", ui.storyUI.gameObject.activeSelf ? "story: " + ui.storyUI.textStory.text : null);
		var tutorial = ui.tutorialManager;
		bool typed = tutorial.gameObject.activeSelf && MonoSingleton<DataManager>.Instance.ExistTutorial(user.tutorialIndex) && user.tutorialIndex > 0
			&& tutorial.textDescription.text == MonoSingleton<DataManager>.Instance.GetTutorialData(user.tutorialIndex).desription;
		Show("tutorial", typed ? "tutorial " + user.tutorialIndex + ": " + tutorial.textDescription.text : null);
		Show("chat", ui.chatUI.textChatOneLine.text == "" ? null : "chat: " + ui.chatUI.textChatOneLine.text + (ui.chatUI.nodeLarge.activeSelf ? " (large)" : ""));
		Show("achievement notice", ui.imageAchievementNotice.gameObject.activeSelf ? "achievement notice" : null);
		var a = ui.achievementUI;
		Show("achievements", a.gameObject.activeSelf ? "achievements: " + string.Join(", ", a.textName.Select((t, i) => t.text + " " + a.textProgress[i].text + (a.nodeComplete[i].activeSelf ? " done" : ""))) : null);
		var game = (GameManager)Engine.FindAll(typeof(GameManager)).FirstOrDefault();
		Show("view", game == null ? null : "view: " + (game.nodeTownScene.activeSelf ? "town" : "battle") + ", stage " + user.currentStageValue);
		var zone = (ZoneInfoUI)Engine.FindAll(typeof(ZoneInfoUI)).FirstOrDefault();
		Show("zone", zone == null ? null : "zone: " + zone.textGagePercent.text + ", drops " + zone.dropList.Count(d => d.gameObject.activeSelf) + (zone.btnReceiveReward.interactable ? ", reward ready" : ""));
		var last = (PopupToLastField)Engine.FindAll(typeof(PopupToLastField)).FirstOrDefault();
		if (Engine.FrameCount % 60 == 0) Show("last field", last == null ? null : "back to " + last.textLastFieldName.text.Replace("\n", " ") + (last.btnConfirm.interactable ? "" : " (waiting)"));
		var dead = ui._popupDead;
		Show("dead", dead.gameObject.activeSelf ? "death popup: " + (dead.nodeRevival.activeSelf ? "revival" : "dead") : null);
		Show("server", ui.popupServerCheck.activeSelf ? "maintenance popup, battle " + battle.state : ui.popupUpdate.activeSelf ? "update popup, battle " + battle.state
			: ui.notiPopup.gameObject.activeSelf ? "notice: " + ui.notiPopup.textDescription.text + ", battle " + battle.state : null);
		Show("time", "server day " + TimeManager.Instance.GetTime().ToString("yyyy-MM-dd"));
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
}
