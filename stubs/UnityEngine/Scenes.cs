// Engine stand-in (not Unity): scene loading and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		// Applied at the end of the frame.
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			Engine.pendingLoads.Add(op);
			Engine.pendingScene = sceneName;
			return op;
		}

		public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Clear() => loaded.Clear();

		// A file under Resources/ in the output folder loads as a TextAsset; any other path gives a blank
		// placeholder prefab (kept out of the scene; Instantiate makes a live copy).
		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out var found) && found) return found;
			var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			var file = Path.GetFileName(path);
			var hit = Directory.Exists(dir) ? Directory.GetFiles(dir, file + ".*") : new string[0];
			Object o;
			if (File.Exists(Path.Combine(dir, file))) o = new TextAsset(File.ReadAllBytes(Path.Combine(dir, file)));
			else if (hit.Length > 0) o = new TextAsset(File.ReadAllBytes(hit[0]));
			else o = new GameObject(file, false) { placeholder = true };
			o.name = file;
			return loaded[path] = o;
		}

		// A missing asset of another kind (Sprite, AudioClip ...) comes as a blank one.
		public static T Load<T>(string path) where T : Object
		{
			var o = Load(path);
			if (o is T) return (T)o;
			if (typeof(Component).IsAssignableFrom(typeof(T))) return (o as GameObject)?.GetComponent<T>();
			if (typeof(T).IsAbstract || typeof(T) == typeof(TextAsset)) return null;
			var key = typeof(T).Name + ":" + path;
			if (!loaded.TryGetValue(key, out var asset)) loaded[key] = asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = Path.GetFileName(path);
			return (T)asset;
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
	}
}
