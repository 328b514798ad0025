// Engine stand-in (not Unity): Object and GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public string name
		{
			get { return this is Component c && (object)c.gameObject != null ? c.gameObject.name : objectName; }
			set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
		}

		internal object MemberwiseCopy() => MemberwiseClone();
		internal static bool Alive(Object o) => (object)o != null && !o.destroyed;

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) => Engine.DestroyLater(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if ((object)go == null) return;
			if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else go.keep = true;
		}

		public static Object Instantiate(Object original) => Placeholders.Clone(original, null);
		public static Object Instantiate(Object original, Transform parent) => Placeholders.Clone(original, parent);
		public static T Instantiate<T>(T original) where T : Object => (T)Placeholders.Clone(original, null);

		// Active objects only, as in the engine.
		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.world.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components)
						if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, inWorld, placeholder, keep;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inWorld)
		{
			this.name = name;
			this.inWorld = inWorld;
			// Every GameObject here gets a RectTransform; in Unity a new GameObject gets a plain
			// Transform.
			transform = new RectTransform();
			Attach(transform);
			if (inWorld) Engine.world.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool Live => inWorld && !destroyed && activeInHierarchy;

		// OnEnable/OnDisable (and a first Awake) follow the change down the hierarchy.
		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = Live;
			active = value;
			if (!was && Live) Engine.Activate(this);
			else if (was && !Live) Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			// Any component type is added, with no check of RequireComponent or
			// DisallowMultipleComponent, both of which Unity's AddComponent honours.
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour b && Live) Engine.Awaken(b);
			return c;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b && inWorld) Engine.behaviours.Add(b);
		}

		internal Component Find(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		// A placeholder stands for unwritten scene or prefab content: it answers for a component it lacks by adding one.
		public T GetComponent<T>() => (T)(object)(Find(typeof(T)) ?? Placeholders.AddMissing(this, typeof(T)));

		public T GetComponentInChildren<T>() => (T)(object)(FindInChildren(typeof(T)) ?? Placeholders.AddMissing(this, typeof(T)));

		Component FindInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			var c = Find(type);
			for (int i = 0; c == null && i < transform.childCount; i++) c = transform.GetChild(i).gameObject.FindInChildren(type);
			return c;
		}
	}
}
