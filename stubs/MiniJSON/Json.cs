// Stand-in for the MiniJSON plug-in: Json.Serialize / Json.Deserialize on System.Text.Json.
// Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers
// double; text that is not JSON gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static T Deserialize<T>(string json) where T : class
		{
			return Deserialize(json) as T;
		}

		public static string Serialize(object obj)
		{
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		static void Write(Utf8JsonWriter w, object obj)
		{
			if (obj == null) { w.WriteNullValue(); return; }
			if (obj is string s) { w.WriteStringValue(s); return; }
			if (obj is bool b) { w.WriteBooleanValue(b); return; }
			if (obj is char c) { w.WriteStringValue(c.ToString()); return; }
			if (obj is IDictionary d)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in d)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				return;
			}
			if (obj is IEnumerable list)
			{
				w.WriteStartArray();
				foreach (object item in list) Write(w, item);
				w.WriteEndArray();
				return;
			}
			if (obj is float || obj is double || obj is decimal)
			{
				w.WriteRawValue(Convert.ToDouble(obj).ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			// An enum is written as its number here, while MiniJSON writes it as its name in
			// quotes, through ToString.
			if (obj is Enum) { w.WriteNumberValue(Convert.ToInt64(obj)); return; }
			TypeCode code = Type.GetTypeCode(obj.GetType());
			if (code >= TypeCode.SByte && code <= TypeCode.UInt64) { w.WriteRawValue(Convert.ToString(obj, CultureInfo.InvariantCulture)); return; }
			w.WriteStringValue(obj.ToString());
		}
	}
}
