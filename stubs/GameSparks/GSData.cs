// Stands in for GameSparks.Core.GSData of the GameSparks Unity SDK: a JSON-shaped dictionary
// (nested objects are dictionaries, arrays lists, numbers long or double).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public class GSData
    {
        protected IDictionary<string, object> data;

        public GSData()
        {
            data = new Dictionary<string, object>();
        }

        public GSData(IDictionary<string, object> data)
        {
            this.data = data;
        }

        public IDictionary<string, object> BaseData
        {
            get { return data; }
        }

        public string JSON
        {
            get { return JsonConvert.SerializeObject(data); }
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        public string GetString(string key)
        {
            object value;
            return data.TryGetValue(key, out value) ? value as string : null;
        }

        public bool? GetBoolean(string key)
        {
            object value;
            if (data.TryGetValue(key, out value) && value is bool)
            {
                return (bool)value;
            }
            return null;
        }

        public GSData GetObject(string key)
        {
            object value;
            var dictionary = data.TryGetValue(key, out value) ? value as IDictionary<string, object> : null;
            return dictionary != null ? new GSData(dictionary) : null;
        }

        public override string ToString()
        {
            return JSON;
        }

        /// <summary>Reads a JSON object into a GSData (dates stay strings, as in JSON).</summary>
        public static GSData FromJSON(string json)
        {
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return new GSData((IDictionary<string, object>)ToPlain(JToken.ReadFrom(reader)));
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in (JObject)token)
                    {
                        dictionary[property.Key] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
