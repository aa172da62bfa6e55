// Stand-in for LitJson: only what the game's scripts call, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LitJson
{
	public class JsonData
	{
		private JsonNode node;

		internal JsonData(JsonNode node)
		{
			this.node = node;
		}

		public JsonData this[string key]
		{
			get
			{
				JsonNode value;
				if (!node.AsObject().TryGetPropertyValue(key, out value))
				{
					throw new KeyNotFoundException("The given key '" + key + "' was not present");
				}
				return new JsonData(value);
			}
		}

		public JsonData this[int index]
		{
			get { return new JsonData(node.AsArray()[index]); }
		}

		public bool IsArray
		{
			get { return node is JsonArray; }
		}

		public int Count
		{
			get { return IsArray ? node.AsArray().Count : node.AsObject().Count; }
		}

		public void Clear()
		{
			if (IsArray)
			{
				node.AsArray().Clear();
			}
			else
			{
				node.AsObject().Clear();
			}
		}

		/// <summary>
		/// Objects and arrays come back as indented JSON here, whereas LitJson returns only a label
		/// such as "JsonData object"; string values come back unquoted in both.
		/// </summary>
		public override string ToString()
		{
			return node.ToString();
		}

		public static explicit operator int(JsonData data)
		{
			return data.node.GetValue<int>();
		}
	}

	public class JsonMapper
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static JsonData ToObject(string json)
		{
			return new JsonData(JsonNode.Parse(json));
		}

		public static T ToObject<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, options);
		}

		public static string ToJson(object obj)
		{
			return JsonSerializer.Serialize(obj, options);
		}
	}
}
