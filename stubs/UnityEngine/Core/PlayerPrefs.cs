// Stand-in for UnityEngine.PlayerPrefs: int, float and string values by key, kept in the file playerprefs.json in
// Application.persistentDataPath and written on every change. A value of another type reads as the default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        /// <summary>
        /// Unity keeps preferences in a per-platform store, such as the registry on Windows, not in
        /// a JSON file under persistentDataPath.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        // Loaded on first use, and again when the data folder changes (a test's fresh folder).
        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || path != loadedFrom) Load(path);
                return values;
            }
        }

        internal static void Reload() { Load(FilePath); }

        static void Load(string path)
        {
            loadedFrom = path;
            values = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement v = p.Value;
                    string kind = v.GetProperty("type").GetString();
                    JsonElement x = v.GetProperty("value");
                    if (kind == "int") values[p.Name] = x.GetInt32();
                    else if (kind == "float") values[p.Name] = (float)x.GetDouble();
                    else values[p.Name] = x.GetString();
                }
        }

        static void Write()
        {
            var data = new SortedDictionary<string, object>(StringComparer.Ordinal);
            foreach (var p in Values)
            {
                string kind = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                object v = p.Value is float f ? (object)(double)f : p.Value;
                data[p.Key] = new Dictionary<string, object> { { "type", kind }, { "value", v } };
            }
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Writes the file on every change, while Unity keeps changes in memory and writes them
            // to disk only on Save or when the application quits.
            Write();
        }

        static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public static void Save() { Write(); }

        /// <summary>Every key and its value, sorted by key (the player's `prefs` command).</summary>
        public static IEnumerable<KeyValuePair<string, object>> StubAll()
        {
            var keys = new List<string>(Values.Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (string k in keys) yield return new KeyValuePair<string, object>(k, values[k]);
        }
    }
}
