// Stand-in for UnityEngine.JsonUtility: writes and reads an object's serialized fields (public, or [SerializeField];
// nested [Serializable] classes, arrays and lists) as Unity's serializer does; null strings are written as "".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), 0);
            if (!prettyPrint) return sb.ToString();
            using (JsonDocument doc = JsonDocument.Parse(sb.ToString()))
                return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true });
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type is created and filled here, including MonoBehaviour types, whereas Unity
            // throws an ArgumentException for those and requires FromJsonOverwrite on an existing
            // instance.
            object target = StubEngine.Create(type);
            // Malformed JSON surfaces as System.Text.Json's JsonException here, whereas Unity
            // reports a JSON parse error as an ArgumentException.
            using (JsonDocument doc = JsonDocument.Parse(json))
                Fill(target, doc.RootElement);
            return target;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (StubEngine.IsSerialized(f) && StubEngine.IsSerializableType(f.FieldType)) yield return f;
        }

        static void WriteObject(StringBuilder sb, object obj, Type type, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(type))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type type, int depth)
        {
            if (type == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? ""));
            else if (type == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(float)) sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type)) sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}');
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                if (v != null)
                {
                    bool first = true;
                    foreach (object e in (IList)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, e, element, depth);
                    }
                }
                sb.Append(']');
            }
            else if (depth > 10) sb.Append("{}");
            else WriteObject(sb, v ?? StubEngine.Create(type), type, depth);
        }

        static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Fields(target.GetType()))
                if (json.TryGetProperty(f.Name, out JsonElement v))
                {
                    try { f.SetValue(target, Read(v, f.FieldType, f.GetValue(target))); }
                    catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException) { }
                }
        }

        static object Read(JsonElement v, Type type, object current)
        {
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type)) return current;
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement e in v.EnumerateArray()) items.Add(Read(e, element, null));
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object o in items) list.Add(o);
                return list;
            }
            object target = current ?? StubEngine.Create(type);
            Fill(target, v);
            return target;
        }
    }
}
