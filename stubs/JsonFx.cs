// Working replacement for JsonFx.Json (JsonReader.Deserialize / JsonWriter.Serialize), handed on to
// Newtonsoft.Json; values typed object come as plain int/long/double/string/bool/null, objects and arrays.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, Converters = { new PlainValues() } };

		public static T Deserialize<T>(string value) => JsonConvert.DeserializeObject<T>(value, settings);

		// As JsonFx: an integer is an int when it fits, else a long; a decimal is a double; an
		// object a Dictionary<string, object>; an array an object[].
		class PlainValues : JsonConverter
		{
			public override bool CanConvert(Type objectType) => objectType == typeof(object);
			public override bool CanWrite => false;
			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => Plain(JToken.ReadFrom(reader));
			static object Plain(JToken token) => token switch {
				JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
				JArray a => a.Select(Plain).ToArray(),
				JValue { Value: long l } when l >= int.MinValue && l <= int.MaxValue => (int)l,
				_ => ((JValue)token).Value };
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value) => JsonConvert.SerializeObject(value);
	}
}
