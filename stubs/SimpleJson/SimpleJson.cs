// Stands in for SimpleJson (the small JSON library bundled with the GameSparks SDK): reading JSON is handed to Newtonsoft.Json.
using Newtonsoft.Json;

namespace SimpleJson
{
    public static class SimpleJson
    {
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
