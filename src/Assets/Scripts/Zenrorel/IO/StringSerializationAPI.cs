using Newtonsoft.Json;

namespace Zenrorel.IO
{
	/// <summary>
	/// Reads the JSON texts of the server into typed objects (public fields and properties, by name).
	/// </summary>
	public static class StringSerializationAPI
	{
		public static T Deserialize<T>(this string serializedState)
		{
			// Called as text.Deserialize<T>(). Malformed JSON throws a JsonException.
			return JsonConvert.DeserializeObject<T>(serializedState);
		}
	}
}
