// The stand-in engine's scenes (no Unity counterpart): scene builders registered by name (in order = build index),
// loading (destroy what is not DontDestroyOnLoad, build, default camera, placeholders, sceneLoaded), and the blank
// placeholders given to serialized references a builder left unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class StubEngine
    {
        internal const int DontDestroyHandle = -1;
        internal static int ActiveHandle;
        static int lastHandle;
        static Scene activeScene;
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static KeyValuePair<int, LoadSceneMode>? pendingLoad;
        sealed class AsyncLoad { public AsyncOperation op; public int index; public LoadSceneMode mode; public int frame; }
        static readonly List<AsyncLoad> asyncLoads = new List<AsyncLoad>();

        /// <summary>Registers a scene builder; the order of first registration is the build index.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int i = SceneIndex(name);
            if (i >= 0) scenes[i] = new KeyValuePair<string, Action>(name, build);
            else scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        internal static Scene ActiveScene { get { return activeScene; } }

        internal static Scene SceneOf(int handle)
        {
            if (handle == DontDestroyHandle) return new Scene("DontDestroyOnLoad", -1, DontDestroyHandle);
            return handle == activeScene.handle ? activeScene : default(Scene);
        }

        internal static void SetScene(GameObject root, int handle)
        {
            if (root.isAsset) return;
            foreach (Transform t in Subtree(root.transform)) t.go.sceneHandle = handle;
        }

        // At the end of the current frame, or at once outside a frame.
        internal static void LoadScene(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (InFrame || loading || deferLoads > 0) pendingLoad = new KeyValuePair<int, LoadSceneMode>(index, mode);
            else OnMain(() => LoadNow(index, mode));
        }

        internal static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            asyncLoads.Add(new AsyncLoad { op = op, index = index, mode = mode, frame = Time.frameCount });
            return op;
        }

        static void ProcessSceneLoads()
        {
            if (pendingLoad.HasValue)
            {
                var p = pendingLoad.Value;
                pendingLoad = null;
                LoadNow(p.Key, p.Value);
            }
            foreach (AsyncLoad a in asyncLoads.ToArray())
            {
                if (Time.frameCount <= a.frame) continue;
                if (!a.op.allowSceneActivation) { continue; }
                asyncLoads.Remove(a);
                LoadNow(a.index, a.mode);
                a.op.Complete();
            }
        }

        static bool loading;
        static List<MonoBehaviour> deferredWakes;

        static void LoadNow(int index, LoadSceneMode mode)
        {
            loading = true;
            try { Load(index, mode); }
            finally { loading = false; }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in RootObjects())
                    if (root.sceneHandle != DontDestroyHandle) DestroyNow(root);
                Compact();
            }
            var scene = new Scene(scenes[index].Key, index, ++lastHandle);
            activeScene = scene;
            ActiveHandle = scene.handle;
            int first = live.Count;
            deferredWakes = new List<MonoBehaviour>();
            scenes[index].Value?.Invoke();
            EnsureMainCamera(scene.handle);
            // The objects the load made (also those its scripts kept with DontDestroyOnLoad) get placeholders; the
            // objects kept from earlier scenes can be found for them too.
            List<GameObject> made = live.GetRange(first, live.Count - first).FindAll(g => !g.destroyed);
            List<GameObject> kept = live.GetRange(0, first).FindAll(g => !g.destroyed);
            FillPlaceholders(made, kept);
            List<MonoBehaviour> waking = deferredWakes;
            deferredWakes = null;
            foreach (MonoBehaviour mb in waking)
                if (!mb.destroyed && mb.go.activeInHierarchy) Wake(mb);
            SceneManager.RaiseLoaded(scene, mode);
        }

        static void EnsureMainCamera(int handle)
        {
            foreach (GameObject go in live)
                if (!go.destroyed && go.sceneHandle == handle && go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null) return;
            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            Camera c = cam.AddComponent<Camera>();
            c.orthographicSize = 6.4f;
        }

        // ---- placeholders ----

        // For every component of these objects, each serialized field still null gets a blank stand-in: a component
        // of that type already among these objects (or else the `others`), else a new child object (named after the
        // field) carrying it; a new child object for GameObject/Transform (every object has a Transform: another
        // object's would be a wrong one); a blank asset for other Object types; "" for strings; an empty array or
        // list; a new instance for a [Serializable] class. Interfaces, abstract types and delegates stay null.
        static void FillPlaceholders(List<GameObject> objects, List<GameObject> others)
        {
            var pool = new List<GameObject>(objects);
            if (others != null) pool.AddRange(others);
            foreach (GameObject go in objects)
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && !(c is Transform)) FillObject(c, c, pool, new HashSet<Type>());
        }

        static void FillObject(object target, Component owner, List<GameObject> pool, HashSet<Type> filling)
        {
            Type type = target.GetType();
            if (!filling.Add(type)) return;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object v = f.GetValue(target);
                    if (v != null)
                    {
                        // A [Serializable] object the builder set: its own unset fields are filled too.
                        if (!(v is Object) && IsPlainSerializable(v.GetType())) FillObject(v, owner, pool, filling);
                        continue;
                    }
                    v = Placeholder(f.FieldType, f.Name, owner, pool, filling);
                    if (v != null) f.SetValue(target, v);
                }
            filling.Remove(type);
        }

        static object Placeholder(Type t, string name, Component owner, List<GameObject> pool, HashSet<Type> filling)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return null;
            if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (t == typeof(GameObject)) return Child(name, owner, pool, false);
            if (t == typeof(Transform) || t == typeof(RectTransform)) return Child(name, owner, pool, t == typeof(RectTransform)).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                foreach (GameObject go in pool)
                {
                    Component found = go.destroyed ? null : go.GetComponent(t);
                    if (found != null) return found;
                }
                // A script gets its own placeholders before its Awake/OnEnable, as a scene script would.
                GameObject child = Child(name, owner, pool, false);
                if (!typeof(MonoBehaviour).IsAssignableFrom(t))
                {
                    Component added = child.AddComponent(t);
                    FillObject(added, added, pool, filling);
                    return added;
                }
                var mb = (MonoBehaviour)Create(t);
                child.AttachRaw(mb);
                FillObject(mb, mb, pool, filling);
                if (child.activeInHierarchy) Wake(mb);
                return mb;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var asset = (Object)Create(t);
                asset.name = name;
                return asset;
            }
            if (IsPlainSerializable(t) && !filling.Contains(t))
            {
                object plain = Create(t);
                FillObject(plain, owner, pool, filling);
                return plain;
            }
            return null;
        }

        static GameObject Child(string name, Component owner, List<GameObject> pool, bool rect)
        {
            var go = new GameObject(name, rect, true);
            go.transform.SetParent(owner.go.transform, false);
            pool.Insert(0, go);
            return go;
        }
    }
}
