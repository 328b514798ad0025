// Engine stand-in (not Unity): blank placeholders for the unwritten scenes and prefabs, and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Placeholders
	{
		const int MaxDepth = 10;

		// The engine's serialized fields: public or [SerializeField]; not [NonSerialized], static, const or readonly.
		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

		// Base class fields first, as the engine writes them.
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var levels = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) levels.Insert(0, t);
			return levels.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(IsSerialized);
		}

		// A plain [Serializable] class of the game (not a delegate, not a framework collection).
		internal static bool IsSerializableClass(Type t) =>
			t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
			&& !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

		// With its parameterless constructor (even a private one) when it has one.
		internal static object New(Type t) =>
			t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static int Depth(GameObject go)
		{
			int d = 0;
			for (var t = go.transform.parent; t != null; t = t.parent) d++;
			return d;
		}

		// Fills a scene or prefab component's empty serialized fields the way a scene would.
		internal static void Fill(Component owner)
		{
			foreach (var f in SerializedFields(owner.GetType()))
			{
				if (f.GetValue(owner) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(owner, Activator.CreateInstance(f.FieldType)); // the engine keeps no null list
				if (f.FieldType.IsArray)
				{
					var array = f.GetValue(owner) as Array;
					for (int i = 0; array != null && i < array.Length; i++)
						if (array.GetValue(i) == null) array.SetValue(Make(owner, f.FieldType.GetElementType(), f.Name, f.Name + "_" + i), i);
				}
				else if (f.GetValue(owner) is IList list && list.Count == 0 && Engine.lists.TryGetValue(owner.GetType().Name + "." + f.Name, out var count))
				{
					var type = f.FieldType.GetGenericArguments()[0];
					for (int i = 0; i < count; i++) list.Add(typeof(Object).IsAssignableFrom(type) ? Make(owner, type, f.Name, f.Name + "_" + i) : New(type));
				}
				else if (f.FieldType == typeof(string) && f.GetValue(owner) == null) f.SetValue(owner, ""); // the engine keeps no null string
				else if (f.GetValue(owner) == null) f.SetValue(owner, Make(owner, f.FieldType, f.Name, f.Name));
			}
		}

		static object Make(Component owner, Type type, string field, string childName)
		{
			try { return MakeOrNull(owner, type, field, childName); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return null; }
		}

		static object MakeOrNull(Component owner, Type type, string field, string childName)
		{
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
			if (type == typeof(GameObject)) return Child(owner, field, childName);
			if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, field, childName).transform;
			if (!typeof(Component).IsAssignableFrom(type))
			{
				var asset = (Object)Activator.CreateInstance(type, true);
				asset.name = childName;
				return asset;
			}
			if (IsMonoSingleton(type)) return Singleton(type);
			// a type already being created further up the chain: point at that object
			for (var t = owner.transform; t != null; t = t.parent)
			{
				var up = t.gameObject.Find(type);
				if (up != null) return up;
			}
			if (Depth(owner.gameObject) >= MaxDepth) return null;
			var c = Child(owner, field, childName).AddComponent(type);
			Fill(c);
			return c;
		}

		static GameObject Child(Component owner, string field, string childName)
		{
			var go = new GameObject(childName, owner.gameObject.inWorld) { placeholder = true };
			go.transform.SetParent(owner.transform, false);
			var hidden = Engine.hidden;
			var ownerName = owner.GetType().Name + ".";
			go.active = !(hidden.Contains(field) || hidden.Contains(childName) || hidden.Contains(ownerName + field) || hidden.Contains(ownerName + childName));
			return go;
		}

		static bool IsMonoSingleton(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition().Name == "MonoSingleton`1") return true;
			return false;
		}

		// The existing instance; only when there is none is the script's own Instance asked (it makes one).
		static object Singleton(Type type)
		{
			foreach (var go in Engine.world)
			{
				var c = go.Find(type);
				if (c != null && !go.destroyed) return c;
			}
			PropertyInfo p = null;
			for (var t = type; p == null && t != null; t = t.BaseType)
				p = t.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
			int defer = Engine.deferDepth;
			Engine.deferDepth = 0;
			try { return p?.GetValue(null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			finally { Engine.deferDepth = defer; }
		}

		// GetComponent on a placeholder: the unwritten content had it, so it is added, filled, then awoken.
		internal static Component AddMissing(GameObject go, Type type)
		{
			if (!go.placeholder || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || go.destroyed) return null;
			Component c;
			Engine.deferDepth++;
			try
			{
				c = go.AddComponent(type);
				Fill(c);
			}
			finally { Engine.deferDepth--; }
			Engine.Activate(go);
			return c;
		}

		// ---- Instantiate: a deep copy of the hierarchy; serialized field values are copied and references
		// inside the copied hierarchy point at the copies.
		internal static Object Clone(Object original, Transform parent)
		{
			if (original is Component oc) return (Object)Clone(oc.gameObject, parent)[oc];
			if (original is GameObject go) return (Object)Clone(go, parent)[go];
			// An asset here is copied field by field, including fields that are not serialized,
			// while Unity's Instantiate copies only serialized data.
			var copy = (Object)original.MemberwiseCopy();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static Dictionary<object, object> Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.deferDepth++;
			try
			{
				root = CopyTree(original, map);
				root.name = original.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component from) CopyFields(from, pair.Value, map, 0);
				if (parent != null) root.transform.SetParent(parent, false);
			}
			finally { Engine.deferDepth--; }
			Engine.Activate(root);
			return map;
		}

		static GameObject CopyTree(GameObject from, Dictionary<object, object> map)
		{
			var to = new GameObject(from.name) { placeholder = from.placeholder, active = from.active };
			map[from] = to;
			map[from.transform] = to.transform;
			foreach (var c in from.components)
				if (!(c is Transform) && !c.destroyed)
				{
					var copy = to.AddComponent(c.GetType());
					if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
					map[c] = copy;
				}
			foreach (var child in from.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(to.transform, false);
			return to;
		}

		static readonly object Skip = new object();

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (var f in SerializedFields(from.GetType()))
			{
				var v = CopyValue(f.GetValue(from), map, depth);
				if (v != Skip) f.SetValue(to, v);
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (depth > MaxDepth) return Skip;
			var t = v.GetType();
			if (v is Array a)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					var e = CopyValue(a.GetValue(i), map, depth + 1);
					if (e != Skip) copy.SetValue(e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v)
				{
					var e = CopyValue(x, map, depth + 1);
					list.Add(e == Skip ? null : e);
				}
				return list;
			}
			if (!IsSerializableClass(t)) return Skip;
			var obj = New(t);
			CopyFields(v, obj, map, depth + 1);
			return obj;
		}
	}
}
