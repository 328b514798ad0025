using System.Linq;
using GameSparks.Core;
using GooglePlayGames;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BattleMovesToWaveTwoAndCreditsTheWaveGold()
	{
		Play.Start();
		// The gold is read before any frame runs, so the later comparisons measure only what the
		// first wave paid.
		double gold = Play.User.gold;

		// The limit is 60 * 60 frames, and both conditions must hold at once: the wave counter is
		// at 2 and gold has grown.
		Assert.True(Engine.RunUntil(() => Play.User.currentWave == 2 && Play.User.gold > gold, 60 * 60));

		// The next_wave event names the wave just cleared (stage 1, wave 1), not the wave now
		// being played.
		var sent = Play.Sent("next_wave").First();
		Assert.Equal(1L, sent.Attributes["currentStage"]);
		Assert.Equal(1L, sent.Attributes["currentWave"]);
		// The cleared wave pays exactly 10 gold over the value read at the start.
		Assert.Equal(gold + 10, (double)Play.User.gold);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NewPlayerNamesTheHeroBeforeLoading()
	{
		Program.Boot();
		// tutorialIndex is set to int.MaxValue so no tutorial step starts, and no nickname is
		// given, so the start has to ask for one.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(user => user.tutorialIndex = int.MaxValue));
		// Two frames let the title scene start before its button is pressed.
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Engine.FindAll(typeof(PopupNickName)).Count == 1, 600));

		// Pressing create with nothing typed is refused on the device: the popup shows a message
		// and no nickname_setting request goes out.
		Program.Execute("PopupNickName.OnBtnCreate");
		Assert.Equal("Please enter a nickname.", Play.Find<PopupNickName>().textDescription.text);
		Assert.Empty(Play.Sent("nickname_setting"));

		// OnEditEnd hands the typed text to the popup, and only the next create sends it and
		// carries on to the battle scene.
		Program.Execute("PopupNickName.OnEditEnd Hero");
		Program.Execute("PopupNickName.OnBtnCreate");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene", 600));
		Assert.Equal("Hero", Play.Sent("nickname_setting").Single().Attributes["Nickname"]);
		Assert.Equal("Hero", Play.User.nickName);
	}

	[Fact]
	public void SignInErrorsStopAtTheTitle()
	{
		Program.Boot();
		GSStandIn.SetError("GooglePlayConnectRequest", "{\"error\":\"31\"}");
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Engine.RunFrames(300);
		Assert.Equal("Login Error : ACCOUNT BANNED", Play.Find<PopupNoti>().textDescription.text);

		GSStandIn.SetError("GooglePlayConnectRequest", "{\"error\":\"27\"}");
		// LoginWithGameSparks is called directly to retry the sign-in without tapping start again.
		Play.Find<SystemInitializerGameSpark>().LoginWithGameSparks();
		Engine.RunFrames(60);
		// Code 27 opens the server-check popup instead of a notice, and the game stays on the
		// title scene.
		Assert.True(Play.Find<SystemInitializerGameSpark>().popupServerCheck.activeSelf);
		Assert.Equal("TitleScene", Play.Scene);

		// Another value, even a text, is shown as it is.
		GSStandIn.SetError("GooglePlayConnectRequest", "{\"error\":\"timeout\"}");
		Play.Find<SystemInitializerGameSpark>().LoginWithGameSparks();
		Engine.RunFrames(60);
		Assert.Equal("Login Error : timeout", Play.Find<PopupNoti>().textDescription.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDeviceCheckKeepsTheProfileThatTheSignInBrought()
	{
		Program.Boot();
		// Gold arrives as the text goldStr "5000", so the check compares it with the numeric gold
		// it becomes.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u => { u.nickName = "Player"; u.tutorialIndex = int.MaxValue; u.goldStr = "5000"; }));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.User != null, 600));

		// CheckDifferentDeviceID runs after the profile is loaded and must leave the nickname and
		// gold from the sign-in untouched.
		Play.Find<SystemInitializerGameSpark>().CheckDifferentDeviceID();
		Assert.Equal(("Player", 5000d), (Play.User.nickName, (double)Play.User.gold));
	}

	[Fact]
	public void DeletedDataIsNotRestoredFromTheUsersFile()
	{
		Play.Start();
		var config = Singleton<GameConfigManager>.Instance;
		config.SaveData(JsonUtility.ToJson(Play.User));
		config.DeleteData();
		// After DeleteData, LoadData is decompressed and parsed, and the resulting object must
		// come back with an empty nickname.
		var loaded = JsonUtility.FromJson<UserData>(GameConfigManager.DeCompression(config.LoadData()));
		// The second delete clears whatever the load left behind so later tests start without a
		// saved file.
		config.DeleteData();
		Assert.Equal("", loaded.nickName);
	}

	[Fact]
	public void ASingletonReadBeforeItsAwakeKeepsItsSceneObject()
	{
		// The scene's sound manager is found by a script made before it wakes.
		Engine.Reset();
		SoundManager found = null;
		Engine.RegisterScene("Scene", new[] { typeof(SoundManager) });
		// The callback runs while the scene builds the audioSource content, before SoundManager
		// wakes, and keeps whatever MonoSingleton<SoundManager>.Instance returns at that moment.
		Engine.RegisterContent("Scene", "SoundManager.audioSource", typeof(UnityEngine.UI.Image), c => found = MonoSingleton<SoundManager>.Instance);
		Engine.LoadScene("Scene");
		Engine.RunFrames(2);
		// The object read early must be the one the singleton still returns after the scene has
		// run, and waking must then have set its mixer.
		Assert.Same(found, MonoSingleton<SoundManager>.Instance);
		Assert.NotNull(MonoSingleton<SoundManager>.Instance.mixer);
	}

	/// <summary>The title scene of the PlayFab sign-in, its popups closed.</summary>
	static SystemInitializer PlayFabTitle()
	{
		// Engine.Reset clears scenes and objects left by earlier tests; the names after the type
		// list are extra scene objects, among them the popups the tests read.
		Engine.Reset();
		Engine.RegisterScene("TitleScene", new[] { typeof(TitleUI), typeof(SystemInitializer) }, "nodeLoading", "popupUpdate", "popupServerCheck", "alertPopup", "checkSavePopup", "nicknamePopup", "notiPopup", "newServerPopup");
		Engine.LoadScene("TitleScene");
		Engine.RunFrames(2);
		return Play.Find<SystemInitializer>();
	}

	[Fact]
	public void AnOverwriteFlagWithNoSavedProfileOffersTheOriginalLogin()
	{
		var init = PlayFabTitle();
		var flags = new GetUserDataResult();
		// Both Init and Overwrite are "true" in the first GetUserData answers.
		foreach (var key in new[] { "Init", "Overwrite" }) flags.Data[key] = new UserDataRecord { Value = "true" };
		PlayFabStandIn.SetResult("GetUserData", flags);
		init.Init();
		Assert.True(Engine.RunUntil(() => PlayFabStandIn.Calls.Count(c => c.Api == "GetUserData") == 2, 600));
		PlayFabStandIn.SetResult("GetUserData", new GetUserDataResult());
		Engine.RunFrames(2);
		Assert.True(init.newServerPopup.gameObject.activeSelf);
	}

	[Fact]
	public void ADeleteWhoseOpenFailedLeavesTheCloudSaveToTheNextLoad()
	{
		var init = PlayFabTitle();
		PlayGamesPlatform.Activate();
		var save = MonoSingleton<SaveManager>.Instance;
		save.Save("profile");
		Engine.RunFrames(3);
		// FailOpen makes opening the cloud save fail during Delete, so the earlier save survives
		// and Load finds it again once opening works.
		GooglePlayStandIn.FailOpen = true;
		save.Delete();
		Engine.RunFrames(3);
		GooglePlayStandIn.FailOpen = false;
		save.Load();
		Engine.RunFrames(3);
		// The save is read and offered to the player.
		Assert.True(init.checkSavePopup.gameObject.activeSelf);
	}

	/// <summary>
	/// Any two Cells compare equal with the same hash, so a copy that merged equal objects would
	/// give a and b the same n; the test expects 1 and 2.
	/// </summary>
	class Cell { public int n; public override bool Equals(object o) => o is Cell; public override int GetHashCode() => 0; }
	/// <summary>
	/// secret is private to the base class, so it is copied only if fields declared on base types
	/// are copied too.
	/// </summary>
	class Base { int secret; public void Keep(int value) => secret = value; public int Secret => secret; }
	/// <summary>
	/// Holder mixes a jagged array, a two-dimensional array and two equal-comparing Cells.
	/// </summary>
	class Holder : Base { public int[][] rows; public int[,] grid; public Cell a, b; }

	[Fact]
	public void DeepCloneCopiesNestedAndGridArraysEqualCellsAndBaseFields()
	{
		var holder = new Holder { rows = new[] { new[] { 1, 2 }, new[] { 3 } }, grid = new[,] { { 1, 2 }, { 3, 4 } }, a = new Cell { n = 1 }, b = new Cell { n = 2 } };
		holder.Keep(7);
		var copy = ObjectCopy.DeepClone(holder);
		Assert.Equal(new[] { 3 }, copy.rows[1]);
		// The inner row must be a new array with the same contents, not the original one shared.
		Assert.NotSame(holder.rows[1], copy.rows[1]);
		Assert.Equal(new[,] { { 1, 2 }, { 3, 4 } }, copy.grid);
		Assert.Equal((1, 2, 7), (copy.a.n, copy.b.n, copy.Secret));
	}

	[Fact]
	public void OnlyANewerServerVersionAsksForTheUpdate()
	{
		// The first part that differs decides: 0.9.0 is older than the app's 1.0.0, and the battle loads.
		Program.Boot();
		// The server version "0.9.0" is older than the app's, so the sign-in goes on to the
		// battle.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(user => { user.nickName = "Player"; user.tutorialIndex = int.MaxValue; }, "0.9.0"));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		// The wait may take up to 3000 frames and ends only once the battle manager is in the
		// Battle state.
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));

		// Booting again starts a fresh game for the second case within the same test.
		Program.Boot();
		// The server version "9.0.0" is newer, and the player here has no finished tutorial set.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(user => user.nickName = "Player", "9.0.0"));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		Engine.RunFrames(600);

		// The update popup opens and the game never leaves the title scene.
		Assert.True(Play.Find<SystemInitializerGameSpark>().popupUpdate.activeSelf);
		Assert.Equal("TitleScene", Play.Scene);
	}
}
