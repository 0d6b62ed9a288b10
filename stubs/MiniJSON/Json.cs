// Stand-in for MiniJSON (namespace MiniJSON, class Json): only Deserialize, which src calls; parsing is handed to
// System.Text.Json and the result is given as the plain values the callers cast to.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses a JSON text into Dictionary&lt;string, object&gt; (objects), List&lt;object&gt; (arrays), string,
		/// long (numbers without fraction or exponent), double (other numbers), bool or null. Text that is not
		/// JSON gives null, as callers expect (they cast with `as` and test).
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return ToValue(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		internal static object ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						dictionary[property.Name] = ToValue(property.Value);
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(ToValue(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					string raw = element.GetRawText();
					long integer;
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && element.TryGetInt64(out integer))
						return integer;
					return element.GetDouble();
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
