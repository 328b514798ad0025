// Engine stand-in (not Unity): the frame loop, the messages and the control surface for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> world = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static List<Action> scheduled = new List<Action>();
		static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, (Type[] roots, string[] hidden)> scenes = new Dictionary<string, (Type[], string[])>();
		internal static string sceneName = "", pendingScene;
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static string[] hidden = new string[0];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		// While above zero, new placeholder content gets no messages until it is complete.
		internal static int deferDepth;

		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static List<string> Exceptions { get; } = new List<string>();
		public static List<string> Logs { get; } = new List<string>();
		public static bool Echo;
		public static event Action Resetting;

		public static void RegisterScene(string sceneName, Type[] roots, params string[] hidden) => scenes[sceneName] = (roots, hidden ?? new string[0]);
		// How many entries a scene's list field ("Owner.field") holds; the placeholders fill them as array elements.
		public static void RegisterList(string ownerField, int count) => lists[ownerField] = count;
		internal static readonly Dictionary<string, int> lists = new Dictionary<string, int>();
		// Content that the scene places under one of its placeholders ("Owner.field"), such as list items with the
		// values set on them in the scene; made with the scene, before its messages.
		public static void RegisterContent(string sceneName, string parent, Type type, Action<Component> setup = null) => content.Add((sceneName, parent, type, setup));
		static readonly List<(string scene, string parent, Type type, Action<Component> setup)> content = new List<(string, string, Type, Action<Component>)>();
		// The named events that an animation's data holds, in order (the renderer stand-in raises them while it plays).
		public static void RegisterAnimationEvents(string animationName, params string[] events) => animationEvents[animationName] = events;
		internal static readonly Dictionary<string, string[]> animationEvents = new Dictionary<string, string[]>();
		public static void LoadScene(string sceneName) => DoLoad(sceneName);
		public static void Schedule(Action action) => scheduled.Add(action);
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		// Live components of a type, in the order they were made (for the host's and tests' taps).
		public static List<Component> FindAll(Type type) =>
			world.Where(g => g.Live).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToList();

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		// Stops early while Time.timeScale is 0 (game time cannot advance).
		public static void RunSeconds(float gameSeconds)
		{
			double end = Time.gameTime + gameSeconds - 1e-6;
			while (Time.gameTime < end && Time.timeScale > 0) Frame();
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		// Raises OnApplicationPause(paused) on every active behaviour (going to or coming back from the background).
		public static void Pause(bool paused)
		{
			foreach (var b in behaviours.ToArray())
				if (b.onEnabled && !b.destroyed) Send(b, Msg.OnApplicationPause, paused);
		}

		public static void Reset()
		{
			foreach (var go in world)
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			world.Clear(); behaviours.Clear(); coroutines.Clear(); scheduled.Clear(); destroyQueue.Clear();
			scenes.Clear(); lists.Clear(); content.Clear(); animationEvents.Clear(); pendingLoads.Clear(); keys.Clear();
			sceneName = ""; pendingScene = null; hidden = new string[0]; deferDepth = 0;
			FrameCount = 0; QuitRequested = false;
			Exceptions.Clear(); Logs.Clear();
			Time.Reset(); PlayerPrefs.DeleteAll(); Resources.Clear();
			Debug.logger.logEnabled = true;
			Resetting?.Invoke();
		}

		static void Frame()
		{
			FrameCount++;
			Time.Advance();
			var actions = scheduled;
			scheduled = new List<Action>();
			foreach (var a in actions) Guard(a);
			behaviours.RemoveAll(b => b.destroyed);
			var list = behaviours.ToArray();
			foreach (var b in list)
				if (b.onEnabled && !b.destroyed && !b.started) { b.started = true; Send(b, Msg.Start); }
			foreach (var b in list)
				if (b.onEnabled && !b.destroyed && b.started) Send(b, Msg.Update);
			StepCoroutines(false);
			foreach (var b in list)
				if (b.onEnabled && !b.destroyed && b.started) Send(b, Msg.LateUpdate);
			StepCoroutines(true);
			FlushDestroys();
			if (pendingScene != null) DoLoad(pendingScene);
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- messages: found by reflection, private or public, the most derived declaration wins
		internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause }
		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

		static MethodInfo[] Messages(Type type)
		{
			if (messages.TryGetValue(type, out var found)) return found;
			var names = Enum.GetNames(typeof(Msg));
			var list = new MethodInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
				for (var t = type; list[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list[i] = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == names[i] && x.GetParameters().Length <= 1);
			return messages[type] = list;
		}

		internal static void Send(MonoBehaviour b, Msg msg, object arg = null)
		{
			var m = (b.messages ??= Messages(b.GetType()))[(int)msg];
			if (m == null) return;
			try
			{
				var r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) b.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// ---- lifecycle
		internal static void Awaken(MonoBehaviour b)
		{
			if (deferDepth > 0 || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; Send(b, Msg.Awake); }
			if (b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.Live) { b.onEnabled = true; Send(b, Msg.OnEnable); }
		}

		// Awake (first time) and OnEnable for everything under go that is now active.
		internal static void Activate(GameObject go)
		{
			if (deferDepth > 0 || !go.Live) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b) { Awaken(b); if (!go.Live) return; }
			foreach (var t in go.transform.children.ToArray())
				if (t.gameObject.Live) Activate(t.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			if (deferDepth > 0) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b) Disable(b);
			foreach (var t in go.transform.children.ToArray()) Deactivate(t.gameObject);
		}

		static void Disable(MonoBehaviour b)
		{
			StopCoroutines(b);
			if (b.onEnabled) { b.onEnabled = false; Send(b, Msg.OnDisable); }
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (deferDepth > 0 || (object)b.gameObject == null) return;
			if (b.enabled && b.gameObject.Live) Awaken(b);
			else if (!b.enabled && b.onEnabled) { b.onEnabled = false; Send(b, Msg.OnDisable); }
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (var c in coroutines) if (c.owner == b) c.done = true;
		}

		// ---- destroy: queued, applied at the end of the frame (OnDisable, then OnDestroy; children and components go too)
		internal static void DestroyLater(Object o)
		{
			if ((object)o != null && !o.destroyed && !(o is Transform)) destroyQueue.Add(o);
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				var list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.Live) Deactivate(go);
				DestroyTree(go);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b)
				{
					Disable(b);
					if (b.awoken) Send(b, Msg.OnDestroy);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components)
				if (c is MonoBehaviour b && b.awoken && !b.destroyed) { StopCoroutines(b); Send(b, Msg.OnDestroy); }
			foreach (var c in go.components) c.destroyed = true;
			go.destroyed = true;
			world.Remove(go);
			foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
		}

		// ---- coroutines: after Update (null, WaitForSeconds ...) and at the end of the frame (WaitForEndOfFrame)
		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.Live) { c.done = true; continue; }
				if (c.endOfFrame == endOfFrame && c.Ready) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- scenes: what DontDestroyOnLoad does not keep goes; the registered roots come as placeholders,
		// awoken after the whole scene is made, as the engine does after deserializing a scene.
		static void DoLoad(string name)
		{
			pendingScene = null;
			if (!scenes.TryGetValue(name, out var scene))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			FlushDestroys();
			foreach (var go in world.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			FlushDestroys();
			sceneName = name;
			hidden = scene.hidden;
			var roots = new List<GameObject>();
			deferDepth++;
			try
			{
				foreach (var type in scene.roots)
				{
					var go = new GameObject(type.Name) { placeholder = true, active = !hidden.Contains(type.Name) };
					go.AddComponent(type);
					roots.Add(go);
				}
				foreach (var go in roots) Placeholders.Fill(go.components[1]);
				foreach (var item in content.Where(c => c.scene == name))
				{
					var owner = item.parent.Split('.');
					var parent = world.First(g => g.name == owner[1] && g.transform.parent?.gameObject.components.Any(c => c.GetType().Name == owner[0]) == true);
					var go = new GameObject(item.type.Name) { placeholder = true, active = !hidden.Contains(item.type.Name) };
					go.transform.SetParent(parent.transform, false);
					var c = go.AddComponent(item.type);
					Placeholders.Fill(c);
					item.setup?.Invoke(c);
				}
			}
			finally { deferDepth--; }
			foreach (var go in roots) Activate(go);
			foreach (var op in pendingLoads) op.isDone = true;
			pendingLoads.Clear();
		}
	}
}
