// Engine stand-in (not Unity): Component, Transform, RectTransform, Behaviour, MonoBehaviour.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	// Positions are plain stored values: position is localPosition plus the parents' offsets.
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			var world = position;
			bool was = gameObject.Live;
			if (p != parentTransform)
			{
				parentTransform?.children.Remove(this);
				parentTransform = p;
				p?.children.Add(this);
			}
			if (worldPositionStays) position = world;
			if (!was && gameObject.Live) Engine.Activate(gameObject);
			else if (was && !gameObject.Live) Engine.Deactivate(gameObject);
		}

		List<Transform> Siblings => parentTransform?.children;
		public void SetAsLastSibling() { Siblings?.Remove(this); Siblings?.Add(this); }
		public void SetAsFirstSibling() { Siblings?.Remove(this); Siblings?.Insert(0, this); }
		public void SetSiblingIndex(int index)
		{
			if (Siblings == null) return;
			Siblings.Remove(this);
			Siblings.Insert(System.Math.Clamp(index, 0, Siblings.Count), this);
		}

		// A path of child names separated by '/'; inactive children included.
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 position
		{
			// Parent rotation and scale are not applied, unlike Unity, where a rotated or scaled
			// parent changes where a child's local position lands in the world.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}
		public Quaternion rotation
		{
			// Built from this transform's own angles only, so a parent's rotation is not included,
			// unlike Unity, where rotation is the world rotation.
			get { return Quaternion.Euler(localEulerAngles); }
			set { localEulerAngles = value.eulerAngles; }
		}
		public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour b) Engine.EnabledChanged(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		internal System.Reflection.MethodInfo[] messages;

		// Runs to the first yield at once; an inactive object cannot start one, as in the engine.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
		public void StopAllCoroutines() => Engine.StopCoroutines(this);
		public static void print(object message) => Debug.Log(message);
	}
}
