// The start's server replies: what the game's server would answer on the start's own run.
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// The server's answers that the start needs: a new player's profile and the version for the sign-in,
	/// the time, the new day's side bosses, the next wave of the stage with its gold, and each request whose reply the game reads.
	/// </summary>
	public static void SetServerReplies()
	{
		// A new player who has named the hero and finished the tutorial.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => SignInReply(user => { user.nickName = "Player"; user.tutorialIndex = int.MaxValue; }));
		GSStandIn.SetReply("nickname_setting", r => GSReply.Data("{\"name\":\"" + r.Attributes["Nickname"] + "\"}"));
		GSStandIn.SetReply("getTime", r => GSReply.Data("{\"time\":" + JsNow + "}"));
		// A new day for the side bosses: none found or cleared yet, so each boss's daily challenges are back; the reset time now.
		GSStandIn.SetReply("bif_slave_reset", r => GSReply.Data("{\"bifInfo\":{\"resetTime\":" + JsNow + ",\"slaveFindList\":[]}}"));
		// The cleared wave's drops: a stage's boss wave drops the boss columns (every tenth stage) or the half boss's.
		GSStandIn.SetReply("next_wave", r =>
		{
			int stage = System.Convert.ToInt32(r.Attributes["currentStage"]), wave = System.Convert.ToInt32(r.Attributes["currentWave"]);
			var field = Data.GetFieldData(DataCalculator.Common.GetFieldNum(stage));
			var drops = wave < field.waveCount ? Drops((stage - 1) * field.waveCount + wave, field.dropDBNum, field.dropChance, field.dropValue)
				: stage % 10 == 0 ? Drops(stage / 10, field.bossDropDBNum, field.bossDropChance, field.bossDropValue) : Drops(stage, field.halfBossDropDBNum, field.halfBossDropChance, field.halfBossDropValue);
			if (wave < field.waveCount) wave++;
			else { stage++; wave = 1; }
			var user = UserDataAccessor.currentUser;
			return GSReply.Data(JsonConvertNextWave(stage, wave, Math.Max(stage, (int)user.maxStageValue), 10 * stage, user, drops));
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
			int part = (int)Data.GetEquipmentData(item.dbnumValue).part;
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
			var stone = new Item();
			stone.CopyValue(user.GetItem(Data.GetItemData("E_UpStone" + Data.GetEquipmentData(item.dbnumValue).grade).num));
			stone.count--;
			int cash = user.cashValue - ((long)r.Attributes["equipment_prevent"] == 1 ? Script("E_Up" + item.upgradeValue + "_Shield") : 0);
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
			var data = Data.GetAchievementData(index);
			int reward = (int)data.reward + (int)data.rewardRatio * (user.achievementLevel[index] - 1);
			var levels = user.achievementLevel.ToList();
			levels[index]++;
			return GSReply.Data(JsonUtility.ToJson(new ResponseAchievementRewardGet { cash = user.cashValue + reward, rewardCash = reward, achievementLevel = levels }));
		});
		// Options: the server keeps the setting sent and answers with it.
		GSStandIn.SetReply("option_set", r => GSReply.Data("{\"setting\":" + r.Attributes["setting"] + "}"));
		// A coupon: the stand-in holds no codes, so every code is unknown.
		GSStandIn.SetReply("use_coupon", r => GSReply.Error("{\"error\":\"" + (int)ErrorCode.CODE_NOT_EXIST_COUPON + "\"}"));
		SetHeroReplies();
		SetRelicReplies();
		SetRaidReplies();
		SetDungeonReplies();
	}

	static string Rebirth(bool useCash, UserData user)
	{
		var ui = MonoSingleton<BattleManager>.Instance._battleUI.rebirthUI;
		double gain = Math.Truncate(user.feather * (ui.GetPassivePurity() + ui.GetRelicPurity() + ui.GetPurity()) / 100.0) * (useCash ? 2 : 1);
		int level = user.featherPassiveLevel;
		double exp = user.featherPassiveLevelExp + user.feather;
		while (level < Data.GetGodWingMaxLevel() && exp >= Data.GetGodWingPSkillData(level + 1).exp) exp -= Data.GetGodWingPSkillData(++level).exp;
		return JsonUtility.ToJson(new ResponseRebirth { cash = user.cashValue - (useCash ? Script("RebirthPrice") : 0),
			magi = (user.magi + gain).ToString("0"), totalAcquireMagi = (user.totalAcquireMagi + gain).ToString("0"), featherPassiveLevel = level, featherPassiveLeveExp = exp });
	}

	/// <summary>The server's purchase state after buying that shop item (0: none), times in JavaScript milliseconds on the game's clock.</summary>
	static string Purchases(UserData user, int bought)
	{
		long now = TimeManager.Instance.GetTimeToLong();
		bool Running(long start, long seconds) => start != 0 && start + TimeSpan.FromSeconds(seconds).Ticks > now;
		var list = user.shopPurchaseInfo.Where(p => Data.GetShopData(p.dbnumValue).coolTime == 0 || Running(p.recentBuyTimeValue, Data.GetShopData(p.dbnumValue).coolTime))
			.Select(p => new ShopPurchaseInfo { dbnumValue = p.dbnumValue, buyCountValue = p.buyCountValue, recentBuyTimeValue = p.recentBuyTimeValue }).ToList();
		var reply = new ResponseShopBuy { shopPurchaseInfo = list, cash = user.cashValue };
		if (Running(user.autoBufStartTimeValue, user.autoBuftotalTimeValue)) (reply.autoBufStartTime, reply.autoBuftotalTime) = (user.autoBufStartTimeValue, user.autoBuftotalTimeValue);
		if (Running(user.goldBufStartTimeValue, user.goldBufTotalTimeValue)) (reply.goldBufStartTime, reply.goldBufTotalTime) = (user.goldBufStartTimeValue, user.goldBufTotalTimeValue);
		if (bought != 0)
		{
			var shop = Data.GetShopData(bought);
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
		uint id = user.characterList.Max(c => c.id);
		var heroes = Enumerable.Range(1, Data.GetShopData(shopId).count).Select(n => new CharacterInfo { id = id + (uint)n, dbNum = n, grade = Data.GetCharacterData(n).grade, activeSkill = Data.GetCharacterData(n).activeSkill[0] }).ToArray();
		double exp = user.gambleExp + heroes.Length, full = Data.GetGambleLevelData(user.gambleLevel).exp;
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
		user.AcquireItem(new Item { itemDBNum = Data.GetItemData("E_UpStone1").num, count = 3 });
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

	/// <summary>The radar as the server sends it, on a new day (the reset's date not the server's) with the day's raids back.</summary>
	static RadarInfo NewDay(RadarInfo radar)
	{
		var day = ServerRadar(radar);
		if (new DateTime(radar.raidCountResetTime).Date != TimeManager.Instance.GetTime().Date) (day.raidCount, day.resetCount, day.raidCountResetTime) = (0, 0, ServerNow);
		return day;
	}

	/// <summary>The next wave; the first side boss reached (its Bif_Boss stage) with finds left today is found.</summary>
	static string JsonConvertNextWave(int stage, int wave, int maxStage, int gold, UserData user, System.Collections.Generic.List<ResponseDropInfo> drops)
	{
		var reply = new ResponseNextWave
		{
			currentStage = stage, currentWave = wave, maxStage = maxStage, gainGold = gold.ToString(), acquireMagi = "0",
			modeLevel = user.modeLevel, modeStage = user.modeStage, totalAcquireFeather = user.totalAcquireFeatherValue, dropList = drops
		};
		var boss = Enumerable.Range(1, Data.GetBifBossCount()).Select(Data.GetBifBossData).FirstOrDefault(b => b.stage <= stage
			&& user.bifInfo.slaveFindList.Where(f => f.dbnumValue == b.num).Sum(f => (int)f.slaveFindCountValue) < DataCalculator.BifAria.GetMaxSlaveChallengeCount(b.num));
		if (boss != null) (reply.findBifSlaveIndex, reply.bifInfo) = (boss.num, ServerBif(user.bifInfo, boss.num, f => f.slaveFindCountValue = f.slaveFindCountValue + 1));
		return JsonUtility.ToJson(reply);
	}

	/// <summary>The server's clock, the one the game keeps (TimeManager), in JavaScript milliseconds.</summary>
	static long ServerNow => ToJs(TimeManager.Instance.GetTime().Ticks);

	static DataManager Data => MonoSingleton<DataManager>.Instance;

	static int Script(string key) => (int)float.Parse(Data.GetGameScriptData(key));

	/// <summary>The n-th try of a chance in percent: it comes chance times in each hundred tries, on the same tries each time.</summary>
	static bool Chance(int n, int chance) => n * chance / 100 > (n - 1) * chance / 100;

	/// <summary>A table row's drops (item, chance, count columns) on its n-th try.</summary>
	static System.Collections.Generic.List<ResponseDropInfo> Drops(int n, int[] nums, int[] chances, int[] counts) =>
		Enumerable.Range(0, nums.Length).Where(i => Chance(n, chances[i])).Select(i => new ResponseDropInfo { num = nums[i], count = counts[i] }).ToList();

	static System.Collections.Generic.List<ResponseDropInfo> Drops(int n, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] nums, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] chances, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] counts) =>
		Drops(n, nums.Select(v => (int)v).ToArray(), chances.Select(v => (int)v).ToArray(), counts.Select(v => (int)v).ToArray());

	static uint[] Materials(GSStandIn.Request r) => ((string)r.Attributes["characterList"]).Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToArray();

	/// <summary>The inventory as the server keeps it, the item of that index changed by the count.</summary>
	static System.Collections.Generic.List<Item> Inventory(UserData user, string index, int change)
	{
		int num = Data.GetItemData(index).num;
		return user.inventory.Select(i => { var copy = JsonUtility.FromJson<Item>(JsonUtility.ToJson(i)); if (copy.itemDBNum == num) copy.count += change; return copy; }).ToList();
	}

	/// <summary>The equipment list as the server keeps it, with what the consumed heroes wore taken off.</summary>
	static System.Collections.Generic.List<EquipmentInfo> Unequip(UserData user, uint[] heroes) =>
		user.equipmentList.Select(e => { var copy = ServerCopy(e); if (heroes.Contains(copy.equippedCharacter)) copy.equippedCharacter = 0; return copy; }).ToList();

	/// <summary>
	/// Heroes: an upgrade succeeds, one higher, for its grade's stones per material; a promotion feeds the materials' exp to
	/// the gauge and, once full at +5, promotes the hero to its next grade for the grade's stones; a soul reset returns the
	/// soul of the levels below for the ruby price.
	/// </summary>
	static void SetHeroReplies()
	{
		GSStandIn.SetReply("character_upgrade", r =>
		{
			var user = UserDataAccessor.currentUser;
			var hero = ServerCopy(user.GetCharacterInfo((uint)System.Convert.ToInt64(r.Attributes["characterID"])));
			var materials = Materials(r);
			int stones = Script(hero.grade + "KnightUpPrice") * materials.Length;
			hero.upgrade++;
			return GSReply.Data(JsonUtility.ToJson(new ResponseCharacterUpgrade { characterInfo = hero, inventory = Inventory(user, "UpStone", -stones), equipmentList = Unequip(user, materials), success = true }));
		});
		GSStandIn.SetReply("character_promotion", r =>
		{
			var user = UserDataAccessor.currentUser;
			var hero = ServerCopy(user.GetCharacterInfo((uint)System.Convert.ToInt64(r.Attributes["characterID"])));
			var materials = Materials(r);
			int exp = hero.promotionExpValue + materials.Sum(id => Script(user.GetCharacterInfo(id).grade + "GradeExpAdd")), need = Script(hero.grade + "GradeUpExp");
			bool promotion = exp >= need && hero.upgrade >= 5 && hero.grade < 6;
			int stones = promotion ? Script(hero.grade + "GradeUpPrice") : 0;
			if (promotion)
			{
				hero.dbNum = Data.GetCharacterData(Data.GetCharacterData(hero.dbNum).name, hero.grade + 1).num;
				hero.grade++;
				hero.upgrade = 0;
			}
			hero.promotionExpValue = promotion ? 0 : Math.Min(exp, need);
			hero.PrepareSave();
			return GSReply.Data(JsonUtility.ToJson(new ResponseCharacterPromotion { characterInfo = hero, inventory = Inventory(user, "GradeStone", -stones), equipmentList = Unequip(user, materials), promotion = promotion }));
		});
		GSStandIn.SetReply("soul_reset", r =>
		{
			var user = UserDataAccessor.currentUser;
			var hero = ServerCopy(user.GetCharacterInfo((uint)System.Convert.ToInt64(r.Attributes["characterID"])));
			double soul = Enumerable.Range(1, Math.Max(0, hero.soulLevelValue - 1)).Sum(level => Data.GetSoulLevelData(level).soul);
			hero.soulLevelValue = 1;
			hero.PrepareSave();
			return GSReply.Data(JsonUtility.ToJson(new ResponseSoulReset { info = hero, magi = (user.magi + Math.Floor(soul)).ToString("0"), cash = user.cashValue - Script("SoulLvResetPrice") }));
		});
	}

	static Relic ServerCopy(Relic relic)
	{
		var copy = new Relic { dbNum = relic.dbNum, isLock = relic.isLock, levelValue = relic.levelValue };
		copy.PrepareSave();
		return copy;
	}

	/// <summary>The relic points that a relic of that grade costs to raise from that level.</summary>
	static int LevelPrice(int grade, int level) => Script("RelicGrade" + grade + "Price") + (level - 1) * Script("RelicGrade" + grade + "PriceRatio");

	/// <summary>The relic points spent on a relic's levels above 1.</summary>
	static int Spent(Relic relic) => Enumerable.Range(1, relic.levelValue - 1).Sum(level => LevelPrice(Data.GetRelicData(relic.dbNum).grade, level));

	static string RelicList(UserData user, Func<Relic, bool> reset, int cash, double points)
	{
		var list = user.relicList.Select(ServerCopy).ToList();
		foreach (var relic in list.Where(reset)) { points += Spent(relic); relic.levelValue = 1; relic.PrepareSave(); }
		return JsonUtility.ToJson(new ResponseRelicReset { cash = cash, relicList = list, relicPoint = points });
	}

	/// <summary>
	/// Relics: a draw gives the first grade-1 relic not yet owned for the price of the count held; an upgrade costs its
	/// level's points, or at the top level the grade's pieces for the relic's next grade; a lock flips; a reset takes a
	/// relic (all unlocked ones) back to level 1, the points spent returned, for ruby (and a surcharge per locked relic).
	/// </summary>
	static void SetRelicReplies()
	{
		GSStandIn.SetReply("relic_gatcha", r =>
		{
			var user = UserDataAccessor.currentUser;
			var owned = user.relicList.Select(x => Data.GetRelicData(x.dbNum).id).ToList();
			var relic = ServerCopy(new Relic { dbNum = Data.GetRelicDataByGrade(1).First(d => !owned.Contains(d.id)).num });
			var list = user.relicList.Select(ServerCopy).Append(relic).ToList();
			return GSReply.Data(JsonUtility.ToJson(new ResponseRelicGatcha { relicList = list, relic = relic, relicPoint = user.relicPointValue - Data.GetRelicGambleData(user.relicList.Count).price }));
		});
		GSStandIn.SetReply("relic_upgrade", r =>
		{
			var user = UserDataAccessor.currentUser;
			var relic = ServerCopy(user.relicList.First(x => x.dbNum == System.Convert.ToInt32(r.Attributes["relicDBNum"])));
			var data = Data.GetRelicData(relic.dbNum);
			double points = user.relicPointValue, pieces = user.relicPieceValue;
			if (relic.levelValue < Script("RelicGrade" + data.grade + "MaxLv"))
			{
				points -= LevelPrice(data.grade, relic.levelValue);
				relic.levelValue = relic.levelValue + 1;
			}
			else
			{
				pieces -= Script("RelicGrade" + data.grade + "UpPrice");
				relic.dbNum = Data.GetRelicData(data.id, data.grade + 1).num;
				relic.levelValue = 1;
			}
			relic.PrepareSave();
			return GSReply.Data(JsonUtility.ToJson(new ResponseRelicUpgrade { relicInfo = relic, relicPoint = points, relicPiece = pieces }));
		});
		GSStandIn.SetReply("relic_lock", r =>
		{
			var relic = ServerCopy(UserDataAccessor.currentUser.relicList.First(x => x.dbNum == System.Convert.ToInt32(r.Attributes["relicDBNum"])));
			relic.isLock = !relic.isLock;
			return GSReply.Data(JsonUtility.ToJson(new ResponseRelicLock { relicInfo = relic }));
		});
		GSStandIn.SetReply("relic_reset", r =>
		{
			var user = UserDataAccessor.currentUser;
			return GSReply.Data(RelicList(user, x => x.dbNum == System.Convert.ToInt32(r.Attributes["relicDBNum"]), user.cashValue - Script("RelicReset"), user.relicPointValue));
		});
		GSStandIn.SetReply("relic_reset_all", r =>
		{
			var user = UserDataAccessor.currentUser;
			int cash = user.cashValue - Script("RelicAllReset") - user.relicList.Count(x => x.isLock) * Script("RelicRockPriceRatio");
			return GSReply.Data(RelicList(user, x => !x.isLock, cash, user.relicPointValue));
		});
	}

	/// <summary>The radar as the server keeps it: a copy, its times in JavaScript milliseconds.</summary>
	static RadarInfo ServerRadar(RadarInfo radar)
	{
		var copy = JsonUtility.FromJson<RadarInfo>(JsonUtility.ToJson(radar));
		copy.raidStartTime = ToJs(radar.raidStartTime);
		copy.raidCountResetTime = ToJs(radar.raidCountResetTime);
		foreach (var stone in copy.stoneInventory) stone.startTime = ToJs(stone.startTime);
		return copy;
	}

	/// <summary>The bosses of a running search whose RaidBossTime has passed: slot i takes the grade at the radar level's rates where (2i + 1) tenths of them fall.</summary>
	static RadarInfo Reveal(RadarInfo radar)
	{
		var rate = Data.GetRadarData(radar.radarLevel).rate;
		for (int i = 0; i < radar.raidBoss.Length; i++)
		{
			if (radar.raidStartTime == 0 || radar.raidBoss[i] != -1 || ServerNow - radar.raidStartTime < 1000L * Script("RaidBossTime" + (i + 1))) continue;
			int point = rate.Sum() * (2 * i + 1) / 10, grade = 0;
			for (int sum = rate[0]; sum <= point; sum += rate[++grade]) { }
			radar.raidBoss[i] = Data.GetRaidBossDataByGrade(grade + 1)[0].num;
		}
		return radar;
	}

	/// <summary>
	/// Raids and stones: a search (or, with the day's raids used, a paid reset) starts the radar; its bosses show as their
	/// times pass; a cleared boss raises the radar and leaves a stone of its grade holding the stone's least magi, and its
	/// drops; a stone goes into the first free slot open at the best stage, its magi raised by the slot's level; collecting
	/// takes what the slotted stones made; the inventory grows by five and a slot by a level, each for its ruby price.
	/// </summary>
	static void SetRaidReplies()
	{
		GSStandIn.SetReply("raid_update_list", r => GSReply.Data(JsonUtility.ToJson(new ResponseRaidUpdate { radarInfo = Reveal(NewDay(UserDataAccessor.currentUser.radarInfo)) })));
		GSStandIn.SetReply("raid_find", r =>
		{
			var user = UserDataAccessor.currentUser;
			var radar = ServerRadar(user.radarInfo);
			int cash = user.cashValue;
			if (radar.raidCount >= Script("DayRaidNum")) { radar.raidCount = 0; radar.resetCount++; cash -= Script("DayRaidNumPrice"); }
			else
			{
				radar.raidCount++;
				radar.raidStartTime = ServerNow;
				radar.raidBoss = Enumerable.Repeat(-1, radar.raidBoss.Length).ToArray();
				radar.raidClear = new bool[radar.raidClear.Length];
			}
			return GSReply.Data(JsonUtility.ToJson(new ResponseRaidFind { cash = cash, radarInfo = Reveal(radar), time = ServerNow }));
		});
		GSStandIn.SetReply("raid_clear", r =>
		{
			var radar = ServerRadar(UserDataAccessor.currentUser.radarInfo);
			int index = System.Convert.ToInt32(r.Attributes["raidIndex"]);
			var boss = Data.GetRaidBossData(radar.raidBoss[index]);
			radar.raidClear[index] = true;
			radar.radarExp += boss.radarExp;
			while (radar.radarLevel < 10 && radar.radarExp >= Data.GetRadarData(radar.radarLevel).exp) radar.radarExp -= Data.GetRadarData(radar.radarLevel++).exp;
			var stone = new StoneInfo { stoneDBNum = boss.grade, count = Data.GetStoneData(boss.grade).min, currentCount = Data.GetStoneData(boss.grade).min };
			radar.stoneInventory.Add(stone);
			return GSReply.Data(JsonUtility.ToJson(new ResponseRaidClear { radarInfo = radar, stoneInfo = stone, dropList = Drops(radar.raidClear.Count(c => c), boss.dropDBNum, boss.dropChance, boss.dropValue) }));
		});
		GSStandIn.SetReply("stone_add", r =>
		{
			var user = UserDataAccessor.currentUser;
			var radar = ServerRadar(user.radarInfo);
			var busy = radar.stoneInventory.Where(s => s.slotIndex != -1 && (ServerNow - s.startTime) / 1000.0 < Script("StoneTime")).Select(s => s.slotIndex).ToList();
			int slot = Enumerable.Range(0, radar.stoneSlotLevel.Length).First(i => !busy.Contains(i) && user.maxStageValue >= Script("StoneSlot" + (i + 1) + "Stage"));
			var stone = radar.stoneInventory[System.Convert.ToInt32(r.Attributes["stoneIndex"])];
			(stone.slotIndex, stone.startTime, stone.elapsedSecond) = (slot, ServerNow, 0);
			stone.count += stone.count * Script("StoneSlotUpValue") * radar.stoneSlotLevel[slot] / 100;
			stone.currentCount = stone.count;
			return GSReply.Data(JsonUtility.ToJson(new ResponseStoneAdd { radarInfo = radar, accumulatedMagi = radar.accumulatedMagi.ToString(), time = ServerNow }));
		});
		GSStandIn.SetReply("stone_get", r =>
		{
			var user = UserDataAccessor.currentUser;
			double magi = user.radarInfo.accumulatedMagi;
			var radar = ServerRadar(user.radarInfo);
			foreach (var stone in radar.stoneInventory.Where(s => s.slotIndex != -1))
			{
				int second = (int)((ServerNow - stone.startTime) / 1000.0 - stone.elapsedSecond), made = Math.Min(stone.currentCount, (int)(second * (stone.count / (float)Script("StoneTime"))));
				if (second < 1 || made < 1) continue;
				magi += made;
				stone.currentCount -= made;
				stone.elapsedSecond += second;
			}
			radar.stoneInventory.RemoveAll(s => s.slotIndex != -1 && s.currentCount <= 0);
			radar.accumulatedMagi = 0;
			return GSReply.Data(JsonUtility.ToJson(new ResponseStoneGet { radarInfo = radar, magi = (user.magi + magi).ToString("0"), totalAcquireMagi = (user.totalAcquireMagi + magi).ToString("0") }));
		});
		GSStandIn.SetReply("stone_inventory_expand", r =>
		{
			var user = UserDataAccessor.currentUser;
			var radar = ServerRadar(user.radarInfo);
			int cash = user.cashValue - Script("StoneInventory" + radar.stoneInventoryCapacity / 5 + "Price");
			radar.stoneInventoryCapacity += 5;
			return GSReply.Data(JsonUtility.ToJson(new ResponseStoneInventoryExpand { cash = cash, radarInfo = radar }));
		});
		GSStandIn.SetReply("stone_slot_upgrade", r =>
		{
			var user = UserDataAccessor.currentUser;
			var radar = ServerRadar(user.radarInfo);
			int slot = System.Convert.ToInt32(r.Attributes["slotIndex"]);
			int cash = user.cashValue - Script("StoneSlotUpPrice") - radar.stoneSlotLevel[slot] * Script("StoneSlotUpPriceRatio");
			radar.stoneSlotLevel[slot]++;
			return GSReply.Data(JsonUtility.ToJson(new ResponseStoneSlotUpgrade { cash = cash, radarInfo = radar }));
		});
	}

	/// <summary>The dungeon as the server keeps it: a copy changed as given, its reset time in JavaScript milliseconds.</summary>
	static ForgottenDungeonInfo ServerDungeon(ForgottenDungeonInfo dungeon, Action<ForgottenDungeonInfo> change)
	{
		dungeon.PrepareSave();
		var copy = JsonUtility.FromJson<ForgottenDungeonInfo>(JsonUtility.ToJson(dungeon));
		copy.Load();
		copy.resetTime = ToJs(copy.resetTime);
		change(copy);
		copy.PrepareSave();
		return copy;
	}

	/// <summary>The side bosses as the server keeps them: a copy with that boss's record changed as given, the reset time in JavaScript milliseconds.</summary>
	static BifInfo ServerBif(BifInfo bif, int dbnum, Action<BifSlaveInfo> change)
	{
		bif.PrepareSave();
		var copy = JsonUtility.FromJson<BifInfo>(JsonUtility.ToJson(bif));
		copy.Load();
		copy.resetTimeValue = ToJs(copy.resetTimeValue);
		var slave = copy.slaveFindList.FirstOrDefault(f => f.dbnumValue == dbnum);
		if (slave == null) copy.slaveFindList.Add(slave = new BifSlaveInfo { dbnumValue = dbnum, slaveFindCountValue = 0, slaveClearCountValue = 0 });
		change(slave);
		copy.PrepareSave();
		return copy;
	}

	/// <summary>A floor's relic points (raised by the squad's relic point bonus), its relic chips as pieces and its other drops, on its try.</summary>
	static ResponseForgottenDungeonClear Floors(UserData user, int first, int last, ForgottenDungeonInfo dungeon)
	{
		var floors = Enumerable.Range(first, last - first + 1).Select(Data.GetForgottenDungeonData).ToList();
		var drops = floors.SelectMany(d => Drops(d.num, d.dropDBNum, d.dropChance, d.dropValue)).ToList();
		int chip = Data.GetItemData("RelicChip").num;
		double points = floors.Sum(d => d.relicPoint), pieces = drops.Where(d => d.num == chip).Sum(d => d.count);
		points += points * DataCalculator.Common.GetRelicPointDrop() / 100.0;
		return new ResponseForgottenDungeonClear { dungeonInfo = dungeon, acquireRelicPoint = points, acquireRelicPiece = pieces, relicPoint = user.relicPointValue + points, relicPiece = user.relicPieceValue + pieces,
			dropList = drops.Where(d => d.num != chip).GroupBy(d => d.num).Select(g => new ResponseDropInfo { num = g.Key, count = g.Sum(d => d.count) }).ToList() };
	}

	/// <summary>
	/// The forgotten dungeon: a cleared floor opens the next and gives its relic points and drops; a sweep clears each floor
	/// from the current one to the best; a reset starts again at floor 1, free on a new day, else for ruby. Side bosses:
	/// a clear counts against the day's challenges and gives the boss's drops and equipment, with new ids.
	/// </summary>
	static void SetDungeonReplies()
	{
		GSStandIn.SetReply("forgotten_dungeon_clear", r =>
		{
			var user = UserDataAccessor.currentUser;
			int floor = System.Convert.ToInt32(r.Attributes["clearFloor"]);
			var dungeon = ServerDungeon(user.forgottenDungeonInfo, d => (d.currentFloorValue, d.maxFloorValue) = (floor + 1, Math.Max(d.maxFloorValue, floor)));
			return GSReply.Data(JsonUtility.ToJson(Floors(user, floor, floor, dungeon)));
		});
		GSStandIn.SetReply("forgotten_dungeon_sweep", r =>
		{
			var user = UserDataAccessor.currentUser;
			var dungeon = ServerDungeon(user.forgottenDungeonInfo, d => d.currentFloorValue = d.maxFloorValue + 1);
			return GSReply.Data(JsonUtility.ToJson(Floors(user, user.forgottenDungeonInfo.currentFloorValue, user.forgottenDungeonInfo.maxFloorValue, dungeon)));
		});
		GSStandIn.SetReply("forgotten_dungeon_reset", r =>
		{
			var user = UserDataAccessor.currentUser;
			bool free = new DateTime(user.forgottenDungeonInfo.resetTime).Date != TimeManager.Instance.GetTime().Date;
			var dungeon = ServerDungeon(user.forgottenDungeonInfo, d => (d.currentFloorValue, d.resetCountValue, d.resetTime) = (1, free ? 0 : d.resetCountValue + 1, ServerNow));
			return GSReply.Data(JsonUtility.ToJson(new ResponseForgottenDungeonReset { dungeonInfo = dungeon, cash = user.cashValue - (free ? 0 : Script("LostResetPrice")) }));
		});
		GSStandIn.SetReply("bif_slave_clear", r =>
		{
			var user = UserDataAccessor.currentUser;
			var boss = Data.GetBifBossData(System.Convert.ToInt32(r.Attributes["slave_index"]));
			var bif = ServerBif(user.bifInfo, boss.num, f => f.slaveClearCountValue = f.slaveClearCountValue + 1);
			int n = bif.slaveFindList.First(f => f.dbnumValue == boss.num).slaveClearCountValue;
			uint id = user.equipmentList.Select(e => e.id).DefaultIfEmpty().Max();
			var equipment = Enumerable.Range(0, boss.dropEquipDBNum.Length).Where(i => Chance(n, boss.dropEquipChance[i])).Select(i => new ResponseDropEquipmentInfo { num = boss.dropEquipDBNum[i], id = ++id }).ToList();
			return GSReply.Data(JsonUtility.ToJson(new ResponseBifSlaveClear { bifInfo = bif, dropList = Drops(n, boss.dropDBNum, boss.dropChance, boss.dropValue), equipList = equipment }));
		});
	}
}
