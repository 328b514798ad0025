// Stands in for the GameSparks SDK's data side (GameSparks.Core: GSData, GS, IGSPlatform): a stand-in,
// GSData holds plain values (strings, numbers, bools, nested dictionaries and lists) read from JSON.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public class GSData
    {
        readonly IDictionary<string, object> data;

        public GSData() : this(new Dictionary<string, object>()) { }
        public GSData(IDictionary<string, object> data) { this.data = data; }

        public IDictionary<string, object> BaseData => data;
        public string JSON => JsonConvert.SerializeObject(data);

        /// A number, bool or nested value gives its JSON text; a missing key gives null.
        public string GetString(string key) =>
            !data.TryGetValue(key, out object v) || v == null ? null : v as string ?? JsonConvert.SerializeObject(v);

        public GSData GetGSData(string key) =>
            data.TryGetValue(key, out object v) && v is IDictionary<string, object> d ? new GSData(d) : null;

        internal static GSData Parse(string json)
        {
            if (string.IsNullOrEmpty(json)) return new GSData();
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return new GSData((IDictionary<string, object>)Plain(JToken.ReadFrom(reader)));
        }

        static object Plain(JToken t) => t switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
            JArray a => a.Select(Plain).ToList(),
            JValue v => v.Value,
            _ => null
        };
    }

    public interface IGSPlatform { int RequestTimeoutSeconds { get; set; } }

    public static class GS
    {
        class Platform : IGSPlatform { public int RequestTimeoutSeconds { get; set; } = 5; }

        public static IGSPlatform GSPlatform { get; } = new Platform();
        public static void Disconnect() { }
        public static void Reset() { }
        public static void Reconnect() { }
    }
}
