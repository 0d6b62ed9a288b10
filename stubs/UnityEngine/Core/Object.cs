// Stand-in for UnityEngine.Object: name, instance id, Unity's null checks (false once destroyed), Destroy at the end
// of the frame, DontDestroyOnLoad, FindObject(s)OfType and Instantiate (a deep copy of the object, its children and
// components; references inside the copy point into the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal string _name = "";
        internal bool destroyed;
        readonly int id = ++nextId;

        public string name
        {
            get { return this is Component c && c.go != null ? c.go._name : _name; }
            set
            {
                if (this is Component c && c.go != null) c.go._name = value;
                else _name = value;
            }
        }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return id; }

        // Alive as Unity counts it: not destroyed; a component also needs a game object (a MonoBehaviour made with
        // `new` has none).
        internal bool Alive { get { return !destroyed && (!(this is Component c) || c.go != null); } }

        static bool IsNull(Object o) { return o is null || !o.Alive; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // ---- destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            StubEngine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            // allowDestroyingAssets is ignored here, so assets are destroyed like anything else,
            // whereas Unity refuses to destroy an asset with an error unless that flag is true.
            StubEngine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go == null) return;
            // The root of the object's hierarchy is moved here even when the target is a child,
            // whereas Unity logs a warning and does nothing for an object that is not a root.
            StubEngine.SetScene(go.transform.root.gameObject, StubEngine.DontDestroyHandle);
        }

        // ---- find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Found(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Found(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Found(type)).ToArray(); }

        // Live, active objects (not assets), in creation order. No game code runs while this is enumerated.
        static IEnumerable<Object> Found(Type type)
        {
            List<GameObject> live = StubEngine.LiveObjects();
            for (int i = 0; i < live.Count; i++)
            {
                GameObject go = live[i];
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                for (int j = 0; j < go.components.Count; j++)
                    if (type.IsInstanceOfType(go.components[j]) && !go.components[j].destroyed) yield return go.components[j];
            }
        }

        // ---- instantiate ----

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                // An asset such as a Sprite or Material: a field-by-field copy.
                var copy = (Object)original.MemberwiseClone();
                copy._name = original._name + "(Clone)";
                copy.destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(srcGo, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root._name = srcGo._name + "(Clone)";

            Transform t = root.transform, src = srcGo.transform;
            if (position.HasValue)
            {
                t.SetParentRaw(parent);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null && !worldStays) t.SetParentRaw(parent);
            else
            {
                Vector3 wp = src.position; Quaternion wr = src.rotation; Vector3 ws = src.lossyScale;
                t.SetParentRaw(parent);
                t.position = wp; t.rotation = wr;
                t.localScale = parent == null ? ws : Transform.Divide(ws, parent.lossyScale);
            }
            if (!root.isAsset) StubEngine.SetScene(root, parent != null ? parent.gameObject.sceneHandle : StubEngine.ActiveHandle);
            StubEngine.Register(root);
            if (root.activeInHierarchy) StubEngine.Activate(root);
            return original is Component oc ? (Object)map[oc] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(src._name, src.transform is RectTransform, false);
            copy.activeSelfRaw = src.activeSelfRaw;
            copy.tag = src.tag;
            copy.layer = src.layer;
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)StubEngine.Create(c.GetType());
                copy.AttachRaw(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledRaw = b.enabledRaw;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.go.destroyed) continue;
                GameObject cc = CloneTree(child.go, map, pairs);
                cc.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        // Game classes: serialized fields only; classes of UnityEngine and the other stand-ins: every instance field.
        // Fields of Object/Component/Behaviour/MonoBehaviour themselves are the engine's bookkeeping.
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour)
                 && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool game = StubEngine.IsGameType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (game && !(StubEngine.IsSerialized(f) && StubEngine.IsSerializableType(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (v is Array a && t.GetArrayRank() == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            if (t.IsClass && depth < 10 && StubEngine.IsPlainSerializable(t))
            {
                object n = StubEngine.Create(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
