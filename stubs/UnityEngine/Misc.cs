// Engine stand-in (not Unity): Time, Debug, Application, PlayerPrefs, Screen, Input, SystemInfo, enums,
// attributes, assets and the plain components (audio, canvas, renderers).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Each frame: game time by 1/60 s times timeScale; unscaled and real time by 1/60 s. Nothing sleeps.
	public static class Time
	{
		const float Step = 1f / 60f;
		internal static double gameTime, realTime;
		public static float time => (float)gameTime;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup => (float)realTime;

		internal static void Advance()
		{
			deltaTime = Step * timeScale;
			unscaledDeltaTime = Step;
			gameTime += deltaTime;
			realTime += Step;
		}

		internal static void Reset()
		{
			gameTime = realTime = 0;
			deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
		}
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public static class Debug
	{
		class Logger : ILogger { public bool logEnabled { get; set; } = true; }

		public static ILogger logger { get; } = new Logger();

		// Every message goes to Engine.Logs (logger.logEnabled aside); the console shows it when Engine.Echo is set.
		public static void Log(object message) => Write(message?.ToString() ?? "Null");
		public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
		public static void LogWarning(object message) => Write(message?.ToString() ?? "Null");
		public static void LogError(object message) => Write(message?.ToString() ?? "Null");

		// Recorded in Engine.Exceptions and printed to stderr.
		public static void LogException(Exception exception)
		{
			Engine.Exceptions.Add(exception.ToString());
			Console.Error.WriteLine(exception);
		}

		static void Write(string text)
		{
			Engine.Logs.Add(text);
			if (Engine.Echo) Console.WriteLine(text);
		}
	}

	public static class Application
	{
		public const string Version = "1.0.0";
		public static string version => Version;
		public static RuntimePlatform platform => RuntimePlatform.Android; // the game's build target (its back key, its save folder)
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string dataPath => Folder("Data");
		public static string persistentDataPath => Folder("Persistent");
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		// The host's loop ends when it sees Engine.QuitRequested.
		public static void Quit() => Engine.QuitRequested = true;
		public static void CancelQuit() => Engine.QuitRequested = false;
		/// <summary>
		/// This only logs the link; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		static string Folder(string name) => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "EngineData", name)).FullName;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values are held in memory only and vanish when the process ends, whereas Unity writes
		/// PlayerPrefs to storage.
		/// </summary>
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) => values[key] = value;
		public static void DeleteKey(string key) => values.Remove(key);
		internal static void DeleteAll() => values.Clear();
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = -2;
		/// <summary>
		/// This changes nothing; in Unity it sets the screen resolution.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
	}

	public static class SystemInfo
	{
		/// <summary>
		/// One fixed identifier is returned here; Unity reports one that differs by device.
		/// </summary>
		public static string deviceUniqueIdentifier => "standin-device-0001";
	}

	public enum KeyCode { None = 0, Escape = 27 }
	public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Unknown = 42 }
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	// Blank assets: placeholders get these for their asset fields.
	public class Sprite : Object { }
	public class Material : Object { }
	public class AudioClip : Object { }

	public class TextAsset : Object
	{
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; }
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
	}
	public class MeshRenderer : Renderer { }

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp(value, 0f, 1f); } }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] float m_Volume = 1f;
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp(value, 0f, 1f); } }
		/// <summary>
		/// This plays nothing, unlike Unity.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		/// <summary>
		/// Any name is accepted here and true is returned; Unity returns false when no exposed
		/// parameter has that name.
		/// </summary>
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
	}
}

// Imported by some scripts; nothing of them is used.
namespace UnityEngine.EventSystems { class Unused { } }
namespace UnityEngine.Networking { class Unused { } }
namespace UnityEngine.SocialPlatforms.GameCenter { class Unused { } }
