/*
 * Writes an IServerData tree as a JSON object string into a StringBuilder. Serialize emits each
 * top-level key and hands its value to WriteValue, which picks an encoding by runtime type and
 * recurses into lists, string-keyed dictionaries and nested IServerData; types it does not handle
 * throw. The builder is never cleared, so each instance serves a single Serialize call.
 */
#region

using System;
using System.Collections;
using System.Globalization;
using System.Text;
using fastJSON;

#endregion

namespace Zenrorel.Net
{
	public class ServerDataJSONSerializer : IServerDataSerializer<string>
	{
		private StringBuilder serializedObject = new StringBuilder();

		public ServerDataJSONSerializer()
		{
		}

		private static JSONParameters defaultJSONParameters = new JSONParameters();
			
		private void WriteValue(object o)
		{
			if (o is IServerData)
			{
				// Nested data gets a fresh serializer because Serialize returns the whole builder;
				// reusing this one would return everything written so far.
				serializedObject.Append((new ServerDataJSONSerializer()).Serialize(o as IServerData));
			}
			else if (o is IList)
			{
				serializedObject.Append('[');
				var needsComma = false;
				var enumerable = o as IList;
				for (var i = 0; i < enumerable.Count; i++)
				{
					if (needsComma)
					{
						serializedObject.Append(',');
					}
					WriteValue(enumerable[i]);
					needsComma = true;
				}
				serializedObject.Append(']');
			}
			else if (o == null)
			{
				serializedObject.Append("null");
			}
			else if (o is bool)
			{
				serializedObject.Append(((bool)o) ? "true" : "false");
			}
			else if (o is DateTime)
			{
				WriteDateTime((DateTime)o);
			}
			else if ((o is int) || (o is long) || (o is double) || (o is decimal) || (o is float) || (o is byte) || (o is short) || (o is sbyte) || (o is ushort) || (o is uint) || (o is ulong))
			{
				// Invariant culture keeps the decimal point fixed, so 1.5 is written as 1.5 even
				// where the local format uses a comma.
				serializedObject.Append(((IConvertible)o).ToString(NumberFormatInfo.InvariantInfo));
			}
			else if ((o is string) || (o is char))
			{
				// A char is written as a one-character JSON string.
				WriteString(o.ToString());
			}
			else if (o is IDictionary && o.GetType().IsGenericType && o.GetType().GetGenericArguments()[0] == typeof(string))
			{
				// Reached only for generic dictionaries whose first type argument is string; other
				// dictionaries fall through to the exception.
				WriteStringDictionary((IDictionary)o);
			}
			else
			{
				throw new Exception("Unable to serialize the object " + o);
			}
		}

		/// <summary>
		/// Output is a quoted timestamp with a four-digit year and two-digit fields, laid out as
		/// year-month-dayThour:minute:second, with no fraction or time zone.
		/// </summary>
		private void WriteDateTime(DateTime dateTimeValue)
		{
			serializedObject.Append('"');
			serializedObject.Append(dateTimeValue.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
			serializedObject.Append('-');
			serializedObject.Append(dateTimeValue.Month.ToString("00", NumberFormatInfo.InvariantInfo));
			serializedObject.Append('-');
			serializedObject.Append(dateTimeValue.Day.ToString("00", NumberFormatInfo.InvariantInfo));
			serializedObject.Append('T');
			serializedObject.Append(dateTimeValue.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
			serializedObject.Append(':');
			serializedObject.Append(dateTimeValue.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
			serializedObject.Append(':');
			serializedObject.Append(dateTimeValue.Second.ToString("00", NumberFormatInfo.InvariantInfo));
			serializedObject.Append('"');
		}

		private void WriteString(string s)
		{
			serializedObject.Append('"');

			// runIndex marks the start of a stretch of characters that need no escaping, so each
			// stretch is appended in one call; -1 means no stretch is open.
			var runIndex = -1;
			for (var i = 0; i < s.Length; ++i)
			{
				var c = s[i];

				if (c >= ' ' && c != '"' && c != '\\')
				{
					if (runIndex == -1)
						runIndex = i;

					continue;
				}

				if (runIndex != -1)
				{
					serializedObject.Append(s, runIndex, i - runIndex);
					runIndex = -1;
				}

				switch (c)
				{
					case '\t': serializedObject.Append("\\t"); break;
					case '\r': serializedObject.Append("\\r"); break;
					case '\n': serializedObject.Append("\\n"); break;
					case '"':
					case '\\':
						serializedObject.Append('\\');
						serializedObject.Append(c);
						break;
					default:
						serializedObject.Append("\\u").Append(((int)c).ToString("x4", NumberFormatInfo.InvariantInfo));
						break;
				}
			}

			// Flushes a plain stretch that reaches the end of the string; "ab" has no escapes and
			// is copied here in full.
			if (runIndex != -1)
			{
				serializedObject.Append(s, runIndex, s.Length - runIndex);
			}

			serializedObject.Append('"');
		}

		private void WriteStringDictionary(IDictionary dic)
		{
			serializedObject.Append('{');

			var needsComma = false;
			foreach (DictionaryEntry entry in dic)
			{
				if (needsComma)
				{
					serializedObject.Append(',');
				}
				WritePair((string)entry.Key, entry.Value);
				needsComma = true;
			}
			serializedObject.Append('}');
		}

		private void WritePair(string name, object value)
		{
			WriteStringFast(name);
			serializedObject.Append(':');
			WriteValue(value);
		}

		private void WriteStringFast(string s)
		{
			serializedObject.Append('"');
			serializedObject.Append(s);
			serializedObject.Append('"');
		}

		public string Serialize(IServerData data)
		{
			serializedObject.Append('{');

			// An empty Data yields {}.
			if (data.Data.Count > 0)
			{
				var needsComma = false;
				foreach (var current in data.Data)
				{
					if (needsComma)
					{
						serializedObject.Append(',');
					}
					serializedObject.Append('"');
					serializedObject.Append(current.Key);
					serializedObject.Append('"');
					serializedObject.Append(':');
					WriteValue(current.Value);
					needsComma = true;
				}
			}

			serializedObject.Append('}');
			return serializedObject.ToString();
		}
	}
}
