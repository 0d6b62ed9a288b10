// Stand-in for Firebase Realtime Database (Firebase.Database): only the members the game calls, working on a small
// in-memory tree (objects are Dictionary<string, object>, leaves string/long/double/bool). Each write is logged;
// FirebaseDatabase.StubDump gives the tree (or a part of it) as JSON for tests and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
	public sealed class FirebaseDatabase
	{
		private static readonly FirebaseDatabase defaultInstance = new FirebaseDatabase();
		internal static Dictionary<string, object> Root = new Dictionary<string, object>();

		static FirebaseDatabase()
		{
			StubEngine.Resetting += () => Root = new Dictionary<string, object>();
		}

		public static FirebaseDatabase DefaultInstance
		{
			get { return defaultInstance; }
		}

		public DatabaseReference RootReference
		{
			get { return new DatabaseReference(new string[0]); }
		}

		/// <summary>The tree under path ("" or null for all of it) as JSON with keys in order, "null" if nothing is there.</summary>
		public static string StubDump(string path = null)
		{
			return ToJson(Get(DatabaseReference.Split(path)));
		}

		internal static object Get(string[] path)
		{
			object node = Root;
			foreach (string key in path)
			{
				Dictionary<string, object> children = node as Dictionary<string, object>;
				if (children == null || !children.TryGetValue(key, out node))
					return null;
			}
			return node;
		}

		/// <summary>Puts value (already a tree value; null removes) at path, making the objects on the way and
		/// dropping objects left empty.</summary>
		internal static void Set(string[] path, object value)
		{
			if (path.Length == 0)
			{
				Root = value as Dictionary<string, object> ?? new Dictionary<string, object>();
				return;
			}
			List<Dictionary<string, object>> chain = new List<Dictionary<string, object>> { Root };
			for (int i = 0; i < path.Length - 1; i++)
			{
				Dictionary<string, object> parent = chain[i];
				object child;
				Dictionary<string, object> next = parent.TryGetValue(path[i], out child) ? child as Dictionary<string, object> : null;
				if (next == null)
				{
					if (value == null)
						return;
					next = new Dictionary<string, object>();
					parent[path[i]] = next;
				}
				chain.Add(next);
			}
			if (value == null)
			{
				chain[chain.Count - 1].Remove(path[path.Length - 1]);
				for (int i = chain.Count - 1; i > 0 && chain[i].Count == 0; i--)
					chain[i - 1].Remove(path[i - 1]);
			}
			else
			{
				chain[chain.Count - 1][path[path.Length - 1]] = value;
			}
		}

		/// <summary>A value the game hands in, as a tree value: dictionaries become objects (a {".sv":"timestamp"}
		/// placeholder becomes the current time in milliseconds, as the server does), numbers long or double; null
		/// and empty objects mean nothing.</summary>
		internal static object FromObject(object value)
		{
			if (value == null || value is string || value is bool)
				return value;
			if (value is double || value is float || value is decimal)
				return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
			if (value is IConvertible)
				return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
			IDictionary dictionary = value as IDictionary;
			if (dictionary == null)
				throw new ArgumentException("Firebase.Database: cannot store a value of type " + value.GetType());
			if (dictionary.Count == 1 && "timestamp".Equals(dictionary[".sv"]))
				return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Dictionary<string, object> node = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in dictionary)
			{
				object child = FromObject(entry.Value);
				if (child != null)
					node[entry.Key.ToString()] = child;
			}
			return node.Count == 0 ? null : node;
		}

		/// <summary>A JSON text as a tree value (arrays become objects keyed 0, 1, …, as the database keeps them).</summary>
		internal static object FromJson(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
				case JsonValueKind.Array:
					Dictionary<string, object> node = new Dictionary<string, object>();
					if (element.ValueKind == JsonValueKind.Object)
					{
						foreach (JsonProperty property in element.EnumerateObject())
							node[property.Name] = FromJson(property.Value);
					}
					else
					{
						int index = 0;
						foreach (JsonElement item in element.EnumerateArray())
							node[(index++).ToString()] = FromJson(item);
					}
					foreach (string key in node.Where(pair => pair.Value == null).Select(pair => pair.Key).ToList())
						node.Remove(key);
					return node.Count == 0 ? null : node;
				default:
					return MiniJSON.Json.ToValue(element);
			}
		}

		internal static string ToJson(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
					Write(writer, value);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter writer, object value)
		{
			Dictionary<string, object> node = value as Dictionary<string, object>;
			if (node != null)
			{
				writer.WriteStartObject();
				foreach (string key in node.Keys.OrderBy(key => key, StringComparer.Ordinal))
				{
					writer.WritePropertyName(key);
					Write(writer, node[key]);
				}
				writer.WriteEndObject();
			}
			else if (value is string)
				writer.WriteStringValue((string)value);
			else if (value is bool)
				writer.WriteBooleanValue((bool)value);
			else if (value is long)
				writer.WriteNumberValue((long)value);
			else if (value is double)
				writer.WriteNumberValue((double)value);
			else
				writer.WriteNullValue();
		}
	}

	public sealed class DatabaseReference
	{
		private static long pushCount;
		private readonly string[] path;

		internal DatabaseReference(string[] path)
		{
			this.path = path;
		}

		/// <summary>The last part of the path; null at the root.</summary>
		public string Key
		{
			get { return path.Length == 0 ? null : path[path.Length - 1]; }
		}

		public DatabaseReference Child(string pathString)
		{
			return new DatabaseReference(path.Concat(Split(pathString)).ToArray());
		}

		/// <summary>A child under a fresh key: 20 characters, in the order the keys were made.</summary>
		public DatabaseReference Push()
		{
			long milliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			return Child("-" + milliseconds.ToString("x12") + (++pushCount).ToString("x7"));
		}

		public Task SetRawJsonValueAsync(string jsonValue)
		{
			object value;
			using (JsonDocument document = JsonDocument.Parse(jsonValue))
				value = FirebaseDatabase.FromJson(document.RootElement);
			FirebaseDatabase.Set(path, value);
			Debug.Log("[firebase-db] set " + Where(path) + " " + FirebaseDatabase.ToJson(value));
			return Task.CompletedTask;
		}

		/// <summary>Each key is a path under this reference ('/' reaches deeper); each value replaces what is there.</summary>
		public Task UpdateChildrenAsync(IDictionary<string, object> update)
		{
			foreach (KeyValuePair<string, object> pair in update)
			{
				string[] childPath = path.Concat(Split(pair.Key)).ToArray();
				object value = FirebaseDatabase.FromObject(pair.Value);
				FirebaseDatabase.Set(childPath, value);
				Debug.Log("[firebase-db] update " + Where(childPath) + " " + FirebaseDatabase.ToJson(value));
			}
			return Task.CompletedTask;
		}

		public Task RemoveValueAsync()
		{
			FirebaseDatabase.Set(path, null);
			Debug.Log("[firebase-db] remove " + Where(path));
			return Task.CompletedTask;
		}

		internal static string[] Split(string pathString)
		{
			return (pathString ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static string Where(string[] path)
		{
			return "/" + string.Join("/", path);
		}
	}
}
