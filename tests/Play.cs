using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>The game as a player starts it, through the host's scene table and server replies.</summary>
static class Play
{
	public static UserData User => UserDataAccessor.currentUser;
	public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	public static T Find<T>(int index = 0) where T : Component => (T)Engine.FindAll(typeof(T))[index];
	public static string Text(string key) => MonoSingleton<TextManager>.Instance.GetText(key);
	public static string Toast => Find<BattleManager>()._battleUI.toast.textString.text;
	public static long JsNow => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	public static List<GSStandIn.Request> Sent(string key) => GSStandIn.Requests.Where(r => r.EventKey == key || r.Type == key).ToList();

	/// <summary>A tap that must find its handler on screen, and the frames its answer takes.</summary>
	public static void Tap(string line)
	{
		Assert.Null(Program.Execute(line));
		Engine.RunFrames(3);
	}

	/// <summary>The title screen, with start tapped.</summary>
	public static void TapStart()
	{
		Program.Boot();
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
	}

	/// <summary>From the splash screen to the battle, the start squad fighting the first stage.</summary>
	public static BattleManager Start()
	{
		TapStart();
		Assert.True(Engine.RunUntil(() => Scene == "BattleScene" && Find<BattleManager>().state == BattleState.Battle, 3000));
		return Find<BattleManager>();
	}
}
