/*
 * Builds request data key by key on top of ServerData's dictionary. Every typed Add method funnels
 * into Add, which writes the key and returns the same object so that calls chain. The list
 * variants store a new list copied from the argument. AddJSONStringAsObject parses a JSON text
 * through ParseJSONValue into nested ServerRequestData, lists and plain values.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Zenrorel.Net
{
	/// <summary>
	/// Builder of the data of a request: each Add method sets a key and returns this object.
	/// </summary>
	public class ServerRequestData : ServerData, IServerRequestData
	{
		public ServerRequestData()
		{
		}

		public ServerRequestData(IDictionary<string, object> data)
			: base(data)
		{
		}

		public ServerRequestData Add(string key, object value)
		{
			// Indexer assignment overwrites, so adding the same key twice keeps the second value;
			// a null value is stored as it is.
			data[key] = value;
			return this;
		}

		public ServerRequestData AddBoolean(string key, bool value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddDate(string key, DateTime value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddJSONStringAsObject(string key, string value)
		{
			// DateParseHandling.None keeps date-looking strings as strings rather than turning
			// them into DateTime values, so the text comes back as it was sent.
			var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None };
			return Add(key, ParseJSONValue(JToken.ReadFrom(reader)));
		}

		public ServerRequestData AddNumber(string key, double value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddNumber(string key, float value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddNumber(string key, int value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddNumber(string key, long value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddNumberList(string key, IList<double> value)
		{
			// Here and in the other list adders, the copy means later edits to the caller's list
			// don't change what this data holds.
			return Add(key, new List<double>(value));
		}

		public ServerRequestData AddNumberList(string key, IList<float> value)
		{
			return Add(key, new List<float>(value));
		}

		public ServerRequestData AddNumberList(string key, IList<int> value)
		{
			return Add(key, new List<int>(value));
		}

		public ServerRequestData AddNumberList(string key, IList<long> value)
		{
			return Add(key, new List<long>(value));
		}

		public ServerRequestData AddObject(string key, IServerRequestData value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddObjectList(string key, IList<IServerRequestData> value)
		{
			return Add(key, new List<IServerRequestData>(value));
		}

		public ServerRequestData AddString(string key, string value)
		{
			return Add(key, value);
		}

		public ServerRequestData AddStringList(string key, IList<string> value)
		{
			return Add(key, new List<string>(value));
		}

		/// <summary>
		/// The interface methods forward to the public ones, so callers that go through
		/// IServerRequestData get the same overwrite-and-chain behaviour.
		/// </summary>
		IServerRequestData IServerRequestData.Add(string key, object value)
		{
			return Add(key, value);
		}

		IServerRequestData IServerRequestData.AddObject(string key, IServerRequestData value)
		{
			return AddObject(key, value);
		}

		// Objects become server data, arrays lists, and the rest plain values.
		private static object ParseJSONValue(JToken token)
		{
			// For example, {"a": [1, {"b": true}]} yields server data whose "a" is a list holding
			// 1 and a nested server data with "b" set to true.
			switch (token.Type)
			{
				case JTokenType.Object:
					var result = new ServerRequestData();
					foreach (var property in (JObject)token)
					{
						result.Add(property.Key, ParseJSONValue(property.Value));
					}
					return result;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token)
					{
						list.Add(ParseJSONValue(item));
					}
					return list;
				default:
					// Here the token's Value is the plain value it holds, or null for a JSON null.
					return ((JValue)token).Value;
			}
		}
	}
}
