using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalteVex.Utils.Json
{
    /// <summary>
    /// Reads a Dictionary&lt;string, object&gt; with nested objects as Dictionary&lt;string, object&gt;,
    /// arrays as List&lt;object&gt; and plain values as bool, long, double or string. Writing is
    /// left to the serializer.
    /// </summary>
    public class SLTNestedDictionaryConverter : JsonConverter
    {
        /// <summary>
        /// The text read as T with this converter; null for missing or unreadable text.
        /// </summary>
        public static T Deserialize<T>(string json) where T : class
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json, new SLTNestedDictionaryConverter());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Dictionary<string, object>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ToObject(JToken.Load(reader));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JTokenType.Array:
                    return token.Select(ToObject).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
