// The start's server replies: what the game's server would answer on the start's own run.
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// The server's answers that the start needs: a new player's profile and the version for the sign-in,
	/// the time, the new day's raids and side bosses, and the next wave of the stage with its gold.
	/// </summary>
	public static void SetServerReplies()
	{
		// A new player who has named the hero and finished the tutorial.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => SignInReply(user => { user.nickName = "Player"; user.tutorialIndex = int.MaxValue; }));
		GSStandIn.SetReply("nickname_setting", r => GSReply.Data("{\"name\":\"" + r.Attributes["Nickname"] + "\"}"));
		GSStandIn.SetReply("getTime", r => GSReply.Data("{\"time\":" + JsNow + "}"));
		GSStandIn.SetReply("raid_update_list", r => GSReply.Data("{\"radarInfo\":" + JsonUtility.ToJson(NewDay(UserDataAccessor.currentUser.radarInfo)) + "}"));
		// A new day for the side bosses: none found or cleared yet, so each boss's daily challenges are back; the reset time now.
		GSStandIn.SetReply("bif_slave_reset", r => GSReply.Data("{\"bifInfo\":{\"resetTime\":" + JsNow + ",\"slaveFindList\":[]}}"));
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
		// The fight: death sends the squad back to its stage's first wave; auto-cast answers every slot's flag,
		// the tapped one already flipped as the game flips it.
		GSStandIn.SetReply("dead", r => GSReply.Data("{\"currentStage\":" + UserDataAccessor.currentUser.currentStageValue + ",\"currentWave\":1}"));
		GSStandIn.SetReply("character_auto", r => GSReply.Data("{\"squadAuto\":[" + string.Join(",", UserDataAccessor.currentUser.squadAuto.Select(a => a ? "true" : "false")) + "]}"));
		// A draw: the shop entry's count of heroes with new ids, one summon exp each, the level up when it fills.
		GSStandIn.SetReply("gatcha_character", r => GSReply.Data(Gatcha(System.Convert.ToInt32(r.Attributes["ShopId"]), UserDataAccessor.currentUser)));
		// Rebirth: the feathers become magi at the rebirth screen's purity (twice for ruby) and the wings' passive exp;
		// the play mode asked for is granted.
		GSStandIn.SetReply("rebirth", r => GSReply.Data(Rebirth(System.Convert.ToInt64(r.Attributes["useCash"]) == 1, UserDataAccessor.currentUser)));
		GSStandIn.SetReply("mode_select", r => GSReply.Data("{\"modeIndex\":" + r.Attributes["modeIndex"] + "}"));
		// Shop: a ruby item costs its price and is counted and timed now (Auto Tap and Gold Rush start their buffs);
		// the purchase state comes back with what has run out dropped.
		GSStandIn.SetReply("shop_buy", r => GSReply.Data(Purchases(UserDataAccessor.currentUser, System.Convert.ToInt32(r.Attributes["shopDBNum"]))));
		GSStandIn.SetReply("update_purchase_info", r => GSReply.Data(Purchases(UserDataAccessor.currentUser, 0)));
		// Achievements: the row's reward at its level, as the screen reads it, in ruby, and its level one higher.
		GSStandIn.SetReply("achievement_reward_get", r =>
		{
			var user = UserDataAccessor.currentUser;
			int index = System.Convert.ToInt32(r.Attributes["index"]);
			var data = MonoSingleton<DataManager>.Instance.GetAchievementData(index);
			int reward = (int)data.reward + (int)data.rewardRatio * (user.achievementLevel[index] - 1);
			var levels = user.achievementLevel.ToList();
			levels[index]++;
			return GSReply.Data(JsonUtility.ToJson(new ResponseAchievementRewardGet { cash = user.cashValue + reward, rewardCash = reward, achievementLevel = levels }));
		});
		// Options: the server keeps the setting sent and answers with it.
		GSStandIn.SetReply("option_set", r => GSReply.Data("{\"setting\":" + r.Attributes["setting"] + "}"));
	}

	static string Rebirth(bool useCash, UserData user)
	{
		var data = MonoSingleton<DataManager>.Instance;
		var ui = MonoSingleton<BattleManager>.Instance._battleUI.rebirthUI;
		double gain = Math.Truncate(user.feather * (ui.GetPassivePurity() + ui.GetRelicPurity() + ui.GetPurity()) / 100.0) * (useCash ? 2 : 1);
		int level = user.featherPassiveLevel;
		double exp = user.featherPassiveLevelExp + user.feather;
		while (level < data.GetGodWingMaxLevel() && exp >= data.GetGodWingPSkillData(level + 1).exp) exp -= data.GetGodWingPSkillData(++level).exp;
		return JsonUtility.ToJson(new ResponseRebirth { cash = user.cashValue - (useCash ? (int)float.Parse(data.GetGameScriptData("RebirthPrice")) : 0),
			magi = (user.magi + gain).ToString("0"), totalAcquireMagi = (user.totalAcquireMagi + gain).ToString("0"), featherPassiveLevel = level, featherPassiveLeveExp = exp });
	}

	/// <summary>The server's purchase state after buying that shop item (0: none), times in JavaScript milliseconds on the game's clock.</summary>
	static string Purchases(UserData user, int bought)
	{
		var data = MonoSingleton<DataManager>.Instance;
		long now = TimeManager.Instance.GetTimeToLong();
		bool Running(long start, long seconds) => start != 0 && start + TimeSpan.FromSeconds(seconds).Ticks > now;
		var list = user.shopPurchaseInfo.Where(p => data.GetShopData(p.dbnumValue).coolTime == 0 || Running(p.recentBuyTimeValue, data.GetShopData(p.dbnumValue).coolTime))
			.Select(p => new ShopPurchaseInfo { dbnumValue = p.dbnumValue, buyCountValue = p.buyCountValue, recentBuyTimeValue = p.recentBuyTimeValue }).ToList();
		var reply = new ResponseShopBuy { shopPurchaseInfo = list, cash = user.cashValue };
		if (Running(user.autoBufStartTimeValue, user.autoBuftotalTimeValue)) (reply.autoBufStartTime, reply.autoBuftotalTime) = (user.autoBufStartTimeValue, user.autoBuftotalTimeValue);
		if (Running(user.goldBufStartTimeValue, user.goldBufTotalTimeValue)) (reply.goldBufStartTime, reply.goldBufTotalTime) = (user.goldBufStartTimeValue, user.goldBufTotalTimeValue);
		if (bought != 0)
		{
			var shop = data.GetShopData(bought);
			var info = list.FirstOrDefault(p => p.dbnumValue == bought);
			if (info == null) list.Add(info = new ShopPurchaseInfo { dbnumValue = bought });
			info.buyCountValue++;
			info.recentBuyTimeValue = now;
			reply.cash -= shop.price;
			if (shop.index == "AutoTap_Buff") (reply.autoBufStartTime, reply.autoBuftotalTime) = (now, shop.coolTime);
			if (shop.index == "G_Buff") (reply.goldBufStartTime, reply.goldBufTotalTime) = (now, shop.coolTime);
		}
		foreach (var p in list) { p.recentBuyTimeValue = ToJs(p.recentBuyTimeValue); p.PrepareSave(); }
		(reply.autoBufStartTime, reply.goldBufStartTime) = (ToJs(reply.autoBufStartTime), ToJs(reply.goldBufStartTime));
		return JsonUtility.ToJson(reply);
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
}
