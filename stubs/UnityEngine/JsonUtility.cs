// Engine stand-in (not Unity): JsonUtility with the engine's rules, built on Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	// Public and [SerializeField] fields (base classes too) of serializable types; properties, [NonSerialized]
	// fields and fields of types the engine cannot serialize (Dictionary, interfaces, the anti-cheat
	// Obscured types ...) are left out. Enums are written as integers; there is no null for a class field.
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		// Only an object has a JSON form: an array, a list or a plain value comes out as {}.
		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var t = obj.GetType();
			var json = t.IsPrimitive || t.IsEnum || obj is string || ElementType(t) != null ? new JObject() : Write(obj, t, 0);
			return json.ToString(Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default;
			var obj = Create(typeof(T));
			Overwrite(Parse(json), obj);
			return (T)obj;
		}

		static JObject Parse(string json)
		{
			JToken token;
			try { token = JToken.Parse(json); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			return token as JObject ?? throw new ArgumentException("JSON must represent an object type.");
		}

		static object Create(Type t) => Placeholders.New(t);

		static Type ElementType(Type t) =>
			t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		static bool Supported(Type t, bool inCollection = false)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
			if (t.Namespace == "CodeStage.AntiCheat.ObscuredTypes") return false;
			var element = ElementType(t);
			if (element != null) return !inCollection && (!t.IsArray || t.GetArrayRank() == 1) && Supported(element, true);
			if (t.IsValueType) return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
			return Placeholders.IsSerializableClass(t);
		}

		static IEnumerable<System.Reflection.FieldInfo> Fields(Type t) => Placeholders.SerializedFields(t).Where(f => Supported(f.FieldType));

		static JToken Write(object value, Type t, int depth)
		{
			if (t == typeof(string)) return new JValue((string)value ?? "");
			if (t.IsEnum) return new JValue(Convert.ToInt64(value));
			if (t.IsPrimitive) return new JValue(value);
			var element = ElementType(t);
			if (element != null)
			{
				var array = new JArray();
				if (value != null)
					foreach (var item in (IEnumerable)value) array.Add(Write(item, element, depth + 1));
				return array;
			}
			var obj = new JObject();
			if (depth > MaxDepth) return obj;
			value ??= Create(t);
			foreach (var f in Fields(t)) obj[f.Name] = Write(f.GetValue(value), f.FieldType, depth + 1);
			return obj;
		}

		static void Overwrite(JObject json, object obj)
		{
			foreach (var f in Fields(obj.GetType()))
			{
				if (!json.TryGetValue(f.Name, out var token) || token.Type == JTokenType.Null && f.FieldType != typeof(string)) continue;
				try { f.SetValue(obj, Read(token, f.FieldType, f.GetValue(obj))); }
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is JsonException) { }
			}
		}

		static object Read(JToken token, Type t, object existing)
		{
			if (t == typeof(string)) return token.Type == JTokenType.Null ? null : (string)token;
			// A JSON string is also read here as an enum name, whereas Unity's JsonUtility reads
			// an enum only as its integer value.
			if (t.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(t, (string)token) : Enum.ToObject(t, token.ToObject<long>());
			if (t.IsPrimitive) return token.ToObject(t);
			var element = ElementType(t);
			if (element != null)
			{
				if (!(token is JArray items)) return existing;
				var list = items.Select(x => Read(x, element, null)).ToList();
				if (t.IsArray)
				{
					var array = Array.CreateInstance(element, list.Count);
					for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
					return array;
				}
				var result = (IList)Activator.CreateInstance(t);
				foreach (var x in list) result.Add(x);
				return result;
			}
			if (!(token is JObject obj)) return existing;
			var target = existing ?? Create(t);
			Overwrite(obj, target);
			return target;
		}
	}
}
