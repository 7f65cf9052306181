// Stand-in for JsonFx's JsonReader: System.Text.Json parses, and the result comes back as dictionaries, typed arrays and ints.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		readonly string input;

		public JsonReader(string input)
		{
			this.input = input;
		}

		public object Deserialize()
		{
			using (var doc = JsonDocument.Parse(input))
				return Convert(doc.RootElement);
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject())
						dict[p.Name] = Convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					var items = e.EnumerateArray().Select(Convert).ToArray();
					// An array of objects (or an empty one) comes back typed, so it casts to Dictionary<string,object>[].
					if (items.All(i => i is Dictionary<string, object>))
						return items.Cast<Dictionary<string, object>>().ToArray();
					return items;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					if (e.TryGetInt32(out int i32)) return i32;
					if (e.TryGetInt64(out long i64)) return i64;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
