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

	/// <summary>What each scene holds, as the engine's scene files would.</summary>
	public static void RegisterScenes()
	{
		Engine.RegisterScene("SplashScene", new[] { typeof(SplashScene) });
		Engine.RegisterScene("TitleScene", Title, TitleHidden);
		Engine.RegisterScene("TitleSceneGameSpark", Title, TitleHidden);
	}

	/// <summary>A clean engine with the scene table and the start's server replies, at the splash scene.</summary>
	public static void Boot()
	{
		Engine.Reset();
		RegisterScenes();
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

	static string lastScene;

	/// <summary>Prints what a player would see change since the last call.</summary>
	public static void Report()
	{
		var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		if (scene != lastScene) Console.WriteLine("scene: " + (lastScene = scene));
		foreach (var e in Engine.Exceptions.Skip(exceptionsShown)) Console.WriteLine("exception: " + e.Split('\n')[0]);
		exceptionsShown = Engine.Exceptions.Count;
	}

	static int exceptionsShown;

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
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			var error = Execute(line);
			if (error != null) Console.WriteLine(error);
			Run(60);
		}
	}
}
