/*
 * Tests the options panel opened from the battle. It covers sound, effect and frame-rate toggles
 * and the setting sent when the panel closes, settings that arrive with the profile, language
 * change with restart, coupon redemption, log out, cloud save and load through PlayFab, outside
 * links and the quit prompt. Open boots and optionally changes the signed-in profile. SignIn
 * starts the battle and opens the panel, and is reused after each restart. Toggles are set
 * directly and their handler is then run by name, because the handlers read the toggle state.
 * Server replies and errors are preset through GSStandIn and PlayFabStandIn before the action that
 * sends the request.
 */
using System;
using System.Linq;
using GameSparks.Core;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Options, language, coupons, log out, cloud save and load, links and quit.</summary>
public class OptionTests
{
	/// <summary>
	/// The change runs on the UserData sent back at sign-in, so the panel opens with that profile.
	/// With no change, no sign-in reply is set here.
	/// </summary>
	static OptionUI Open(Action<UserData> change = null)
	{
		Program.Boot();
		if (change != null) GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u => { u.nickName = "Player"; u.tutorialIndex = int.MaxValue; change(u); }));
		Engine.RunFrames(2);
		return SignIn();
	}

	/// <summary>Taps start on the title, waits for the battle and opens the options.</summary>
	static OptionUI SignIn()
	{
		Program.Execute("TitleUI.OnBtnStart");
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		Program.Execute("BattleUI.OnBtnOption");
		return Play.Find<OptionUI>();
	}

	/// <summary>
	/// Sets isOn first, then runs the handler, so the handler sees the new value.
	/// </summary>
	static void Tap(Toggle toggle, bool on, string handler) { toggle.isOn = on; Program.Execute("OptionUI." + handler); }

	/// <summary>
	/// Reads an exposed AudioMixer parameter in decibels. When GetFloat fails it returns NaN, which
	/// never equals an expected number.
	/// </summary>
	static float Mixer(string name) => MonoSingleton<SoundManager>.Instance.mixer.GetFloat(name, out float value) ? value : float.NaN;


	[Fact]
	public void TogglesChangeSoundEffectsAndFrameRateAndCloseSendsTheSetting()
	{
		var ui = Open();
		Tap(ui.toggleBGSound, false, "OnToggleBGSound");
		Tap(ui.toggleEffectSound, false, "OnToggleEffectSound");
		Tap(ui.toggleEffect, false, "OnToggleEffect");
		Tap(ui.toggleSkillEffect, false, "OnToggleSkillEffect");
		// 60 fps is switched off directly and 30 fps through the handler, so only one frame toggle
		// is on when the frame rate is applied.
		ui.toggle60Fps.isOn = false;
		Tap(ui.toggle30Fps, true, "OnToggleFrame");
		// Muted sound shows as volume 0 on the sources and -80 dB on the mixer.
		Assert.Equal((0f, 0f, -80f, -80f), (ui.bgSound.volume, ui.effectSound.volume, Mixer("bgVolume"), Mixer("effectVolume")));
		Assert.Equal((false, Vector3.zero, 30), (ui.nodeEffect.activeSelf, ui.nodeSkillEffect.transform.localScale, Application.targetFrameRate));

		Program.Execute("OptionUI.OnBtnClose");
		Engine.RunFrames(2);
		Assert.False(ui.gameObject.activeSelf);
		// The setting goes out only when the panel closes, as one JSON string that is parsed back
		// for the check.
		var sent = JsonUtility.FromJson<Setting>((string)Play.Sent("option_set").Single().Attributes["setting"]);
		Assert.Equal((false, false, false, false, true), (sent.bgSound, sent.effectSound, sent.visualEffect, sent.skillEffect, sent.frameDown));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SavedSettingsApplyOnOpenAndTheServersSettingWins()
	{
		// Fields missing from the JSON keep Setting's defaults. Effect sound, for example, is
		// still on, as the 0 dB mixer value shows.
		var ui = Open(u => u.setting = JsonUtility.FromJson<Setting>("{\"bgSound\":false,\"frameDown\":true}"));
		// frameDown on gives 30 fps and sets toggle30Fps rather than toggle60Fps.
		Assert.Equal((0f, -80f, 0f, 30), (ui.bgSound.volume, Mixer("bgVolume"), Mixer("effectVolume"), Application.targetFrameRate));
		Assert.Equal((false, true, false), (ui.toggleBGSound.isOn, ui.toggle30Fps.isOn, ui.toggle60Fps.isOn));

		// The reply's setting differs from the one sent and replaces the user's setting, as the
		// next assert checks.
		GSStandIn.SetReply("option_set", "{\"setting\":{\"bgSound\":true,\"effectSound\":false,\"visualEffect\":true,\"frameDown\":false,\"skillEffect\":true}}");
		Program.Execute("OptionUI.OnBtnClose");
		Engine.RunFrames(2);
		Assert.Equal((true, false), (Play.User.setting.bgSound, Play.User.setting.effectSound));

		// An error reply reaches the game's error handler: a lost session stops the battle.
		GSStandIn.SetError("option_set", "{\"error\":\"32\"}");
		Program.Execute("BattleUI.OnBtnOption");
		Program.Execute("OptionUI.OnBtnClose");
		Engine.RunFrames(2);
		Assert.Equal(BattleState.ServerCheck, Play.Find<BattleManager>().state);
		Assert.Equal("The connection was lost. Please restart.", Play.Find<PopupBattleNoti>().textDescription.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LanguageChangeRestartsAtTheTitleInThatLanguage()
	{
		var ui = Open();
		Assert.Equal("Coupon", ui.textCoupon.text);
		foreach (var (pick, text) in new[] { ("Korean", "쿠폰"), ("Japanese", "クーポン") })
		{
			Program.Execute("OptionUI.OnBtnLanguage");
			// All three language toggles are cleared first, so exactly one is on when the choice
			// is confirmed.
			ui.toggleEnglish.isOn = ui.toggleKorean.isOn = ui.toggleJapanese.isOn = false;
			(pick == "Korean" ? ui.toggleKorean : ui.toggleJapanese).isOn = true;
			Program.Execute("OptionUI.OnBtnLanguageConfirm");
			Assert.True(ui.nodeLanguageRestart.activeSelf);
			// The confirmed language is stored in PlayerPrefs before the restart is confirmed.
			Assert.Equal(pick, PlayerPrefs.GetString("language"));

			Program.Execute("OptionUI.OnBtnRestartConfirm");
			Assert.Equal("TitleSceneGameSpark", Play.Scene);
			ui = SignIn();
			Assert.Equal(text, ui.textCoupon.text);
			// After the restart the panel shows the chosen language's coupon text and toggle.
			Assert.True(ui.toggleJapanese.isOn == (pick == "Japanese"));
		}
		// The language already in use: no restart, the panel closes.
		Program.Execute("OptionUI.OnBtnLanguage");
		Program.Execute("OptionUI.OnBtnLanguageConfirm");
		Assert.False(ui.nodeLanguageRestart.activeSelf || ui.nodeLanguage.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	static void Redeem(OptionUI ui, string code)
	{
		Program.Execute("OptionUI.OnCoupon");
		// The code is written straight into the input's text, as if typed, between opening the
		// coupon panel and confirming it.
		ui.textCouponText.text = code;
		Program.Execute("OptionUI.OnCouponConfirm");
		Engine.RunFrames(2);
	}

	[Fact]
	public void CouponCreditsTheRewardShowsItAndSavesTheProfile()
	{
		var ui = Open();
		GSStandIn.SetReply("use_coupon", "{\"rewardType\":\"Ruby\",\"rewardCount\":100}");
		Redeem(ui, "abc1234xyz");

		// A ten-character code is sent split 3-4-3 with dashes.
		Assert.Equal("abc-1234-xyz", Play.Sent("use_coupon").Single().Attributes["couponNumber"]);
		// A Ruby reward of 100 raises cash from the signed-in 300 to 400.
		Assert.Equal(400, (int)Play.User.cashValue);
		Assert.True(ui.nodeCouponReward.activeSelf && ui.nodeRewardRuby.activeSelf && !ui.nodeCoupon.activeSelf);
		Assert.Equal(("Reward received", "100"), (ui.textCouponReward.text, ui.textCouponRewardCount.text));
		Assert.Equal("Enter a coupon code.", ui.textCouponText.placeholder.GetComponent<Text>().text);
		// A successful coupon also saves the profile to PlayFab once.
		Assert.Single(PlayFabStandIn.Calls, c => c.Api == "UpdateUserData");
		Program.Execute("OptionUI.OnCouponRewardConfirm");
		Assert.False(ui.nodeCouponReward.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CouponCodesAreDashedAndEachRewardTypeIsCredited()
	{
		var ui = Open();
		var data = MonoSingleton<DataManager>.Instance;
		// An item the user does not have counts as 0, so the balance before the first reward is
		// defined.
		int Items(string index) => Play.User.GetItem(data.GetItemData(index).num)?.count ?? 0;
		// A ticket counts twice: the ticket balance and the ticket item. Codes of other lengths go as typed.
		var cases = new (string code, string sent, string type, Func<double> balance, double gain)[] {
			("ABC-1234-XYZ", "ABC-1234-XYZ", "Ticket1", () => Play.User.normalTicketValue * 10 + Items("Ticket1"), 33),
			("ABC-123-XYZ", "ABC-123-XYZ", "UpStone", () => Items("UpStone"), 3),
			("ABC12345", "ABC12345", "GradeStone", () => Items("GradeStone"), 3),
			("ABC1234XYZ", "ABC-1234-XYZ", "Soul", () => Play.User.feather, 3) };
		// Each case redeems a code and checks the code as sent and the credited gain. Each
		// confirmation closes the reward panel so the next coupon can open.
		foreach (var c in cases)
		{
			double before = c.balance();
			GSStandIn.SetReply("use_coupon", "{\"rewardType\":\"" + c.type + "\",\"rewardCount\":3}");
			Redeem(ui, c.code);
			Assert.Equal(c.sent, Play.Sent("use_coupon").Last().Attributes["couponNumber"]);
			// For tickets the gain is 3 tickets times 10 plus 3 items: 33.
			Assert.Equal(before + c.gain, c.balance());
			Program.Execute("OptionUI.OnCouponRewardConfirm");
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WrongOrUsedCouponsShowTheMessageAndOtherErrorsReachTheHandler()
	{
		var ui = Open();
		// Both error codes give the same invalid-or-used message and leave the coupon panel open
		// with no reward.
		foreach (var code in new[] { "28", "29" })
		{
			GSStandIn.SetError("use_coupon", "{\"error\":\"" + code + "\"}");
			Redeem(ui, "ABC1234XYZ");
			Assert.Equal("This coupon is invalid or already used.", ui.textCouponDescription.text);
			Assert.True(ui.nodeCoupon.activeSelf && !ui.nodeCouponReward.activeSelf);
		}
		// Neither failed coupon paid anything, so cash stays at 300.
		Assert.Equal(300, (int)Play.User.cashValue);
		Program.Execute("OptionUI.OnCouponCancel");
		Assert.False(ui.nodeCoupon.activeSelf);
		// A second tap while the first is on its way sends nothing.
		GSStandIn.SetError("use_coupon", "{\"error\":\"32\"}");
		Program.Execute("OptionUI.OnCoupon");
		Program.Execute("OptionUI.OnCouponConfirm");
		// This direct call repeats the confirm before any frame has run, while the first request
		// is still pending.
		ui.OnCouponConfirm();
		Engine.RunFrames(2);
		// Two failed coupons plus one from the double confirm make 3. The repeat was not sent.
		Assert.Equal(3, Play.Sent("use_coupon").Count);
		Assert.Equal(BattleState.ServerCheck, Play.Find<BattleManager>().state);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LogoutSignsOutAndReturnsToTheTitleWhereTheStartWorksAgain()
	{
		Open();
		Program.Execute("OptionUI.OnBtnLogout");
		// Signing out is immediate. The return to the title scene may take up to 60 frames.
		Assert.False(Social.localUser.authenticated);
		Assert.True(Engine.RunUntil(() => Play.Scene == "TitleSceneGameSpark", 60));
		Assert.Null(Play.User);

		SignIn();
		// The second start signs in again, sending a second GooglePlayConnectRequest.
		Assert.Equal(2, Play.Sent("GooglePlayConnectRequest").Count);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CloudSaveAndLoadMakeTheSavedProfileCurrent()
	{
		Open();
		Program.Execute("OptionUI.OnBtnGoogleSave");
		Engine.RunFrames(2);
		Assert.Equal("Saved.", Toast);
		// The data written by the save is kept and later returned by the load.
		var saved = ((UpdateUserDataRequest)PlayFabStandIn.Calls.Single(c => c.Api == "UpdateUserData").Request).Data;
		// Cash is changed after the save, so a load that applies the saved profile must bring back
		// the saved 300.
		Play.User.cashValue = 5;
		var result = new GetUserDataResult();
		foreach (var pair in saved) result.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
		PlayFabStandIn.SetResult("GetUserData", result);
		Program.Execute("BattleUI.OnBtnOption");
		// Loading rebuilds the battle. Unity's == reports the old BattleManager as null once it
		// has been destroyed.
		var old = Play.Find<BattleManager>();
		Program.Execute("OptionUI.OnBtnGoogleLoad");
		Assert.True(Engine.RunUntil(() => old == null && Play.Find<BattleManager>().state == BattleState.Battle, 600));
		Assert.Equal(300, (int)Play.User.cashValue);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FailedSaveOpensTheRetryPopupAndFailedLoadSaysSo()
	{
		Open();
		PlayFabStandIn.SetError("UpdateUserData", new PlayFabError());
		Program.Execute("OptionUI.OnBtnGoogleSave");
		Engine.RunFrames(2);
		Assert.Equal("Saving failed.", Toast);
		var retry = Play.Find<PopupRetry>();
		// After the failed save, the battle waits on the server until the retry succeeds.
		Assert.True(Play.Find<BattleManager>().waitServer);

		Program.Execute("PopupRetry.OnBtnRetry");
		Engine.RunFrames(2);
		// A failed retry keeps the popup open and changes its status text.
		Assert.Equal("Saving failed. Please retry.", retry.textStatus.text);
		PlayFabStandIn.SetResult("UpdateUserData", new UpdateUserDataResult());
		Program.Execute("PopupRetry.OnBtnRetry");
		Engine.RunFrames(2);
		Assert.False(retry.gameObject.activeSelf || Play.Find<BattleManager>().waitServer);

		// No profile saved in PlayFab: the load fails and says so.
		Program.Execute("BattleUI.OnBtnOption");
		Program.Execute("OptionUI.OnBtnGoogleLoad");
		Engine.RunFrames(2);
		Assert.Equal("Loading failed.", Toast);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LinksOpenAndTheBackKeyAsksThenQuits()
	{
		Open();
		Program.Execute("OptionUI.OnNaverCafe");
		Program.Execute("OptionUI.OnFacebook");
		Assert.Contains("GLink: would open the community home", Engine.Logs);
		Assert.Contains("OpenURL: https://www.facebook.com/example-game-page/", Engine.Logs);

		var popup = Play.Find<BattleManager>()._battleUI._popupToMain;
		foreach (var answer in new[] { "OnBtnCancel", "OnBtnConfirm" })
		{
			// Escape is held for two frames and then released. Each press opens the popup, which
			// is answered first with cancel and then with confirm.
			Engine.SetKey(KeyCode.Escape, true);
			Engine.RunFrames(2);
			Engine.SetKey(KeyCode.Escape, false);
			Assert.True(popup.gameObject.activeSelf);
			Program.Execute("PopupToMain." + answer);
		}
		Assert.Equal("Quit the game?", popup.textDescription.text);
		// Quitting is only requested after one more frame.
		Engine.RunFrames(1);
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Exceptions);
	}
}
