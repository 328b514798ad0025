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
		"nodeLanguageRestart", "nodeCoupon", "nodeCouponReward", "autoRebirthUI" };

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
		// The buff icons of the top bar and the monster panel: one per skill that lasts (skill IDs 5, 8, 9, 12).
		foreach (var skillID in new[] { 5, 8, 9, 12 })
		{
			Engine.RegisterContent("BattleScene", "BattleUI._summaryUI", typeof(UnityEngine.UI.Image), c => c.transform.parent.GetComponent<SummaryUI>().bufList.Add(new BuffIcon { image = (UnityEngine.UI.Image)c, skillID = skillID }));
			Engine.RegisterContent("BattleScene", "BattleUI._monsterUI", typeof(UnityEngine.UI.Image), c => c.transform.parent.GetComponent<MonsterUI>().bufList.Add(new BuffIcon { image = (UnityEngine.UI.Image)c, skillID = skillID }));
		}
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
		// The fight: death sends the squad back to its stage's first wave; auto-cast answers every slot's flag,
		// the tapped one already flipped as the game flips it.
		GSStandIn.SetReply("dead", r => GSReply.Data("{\"currentStage\":" + UserDataAccessor.currentUser.currentStageValue + ",\"currentWave\":1}"));
		GSStandIn.SetReply("character_auto", r => GSReply.Data("{\"squadAuto\":[" + string.Join(",", UserDataAccessor.currentUser.squadAuto.Select(a => a ? "true" : "false")) + "]}"));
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
		var type = typeof(TitleUI).Assembly.GetType(typeName);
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

	static string lastScene, lastStage, lastSquad, lastMonster;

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
		}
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
