// Stand-in for UnityEngine.Resources and TextAsset: a TextAsset is read from the real file
// Assets/**/Resources/<path>.<ext> under the project folder (env var UNITY_PROJECT_PATH, else the working directory or
// the nearest parent holding an Assets folder); any other asset type is a blank placeholder named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Find(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                return null;
            }
            if (type.IsAbstract) return null;
            // Any concrete non-text type gives a blank placeholder named after the path, even
            // where no asset exists. Unity returns null in that case.
            if (type == typeof(GameObject)) return StubEngine.Prefab(name, null);
            if (typeof(Component).IsAssignableFrom(type)) return StubEngine.Prefab(name, go => go.AddComponent(type)).GetComponent(type);
            var asset = (Object)StubEngine.Create(type);
            asset.name = name;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Completes at once and frees nothing, while Unity unloads unused assets over later
            // frames before it is done.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // ---- files ----

        static string cachedRoot;
        static List<string> resourceFolders;

        static List<string> Folders()
        {
            string root = Environment.GetEnvironmentVariable("UNITY_PROJECT_PATH");
            if (string.IsNullOrEmpty(root))
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) { root = d.FullName; break; }
            if (root == null) return new List<string>();
            if (root != cachedRoot)
            {
                cachedRoot = root;
                string assets = Path.Combine(root, "Assets");
                resourceFolders = Directory.Exists(assets)
                    ? new List<string>(Directory.EnumerateDirectories(assets, "Resources", SearchOption.AllDirectories))
                    : new List<string>();
                resourceFolders.Sort(StringComparer.Ordinal);
            }
            return resourceFolders;
        }

        static string Find(string path)
        {
            string dir = Path.GetDirectoryName(path) ?? "", name = Path.GetFileName(path);
            foreach (string folder in Folders())
            {
                string d = Path.Combine(folder, dir);
                if (!Directory.Exists(d)) continue;
                var files = new List<string>(Directory.EnumerateFiles(d));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                    if (!f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                        return f;
            }
            return null;
        }
    }
}
