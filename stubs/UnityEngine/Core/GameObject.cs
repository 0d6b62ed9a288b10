// Stand-in for UnityEngine.GameObject: name, tag, layer, active self / in hierarchy, its components (Awake, OnEnable and
// Start as Unity runs them), GetComponent*, Find*, SendMessage and the scene it belongs to.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal readonly bool isAsset;
        internal int sceneHandle;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        // register=false: made by Instantiate, which registers the whole copy when it is complete.
        internal GameObject(string name, bool rect, bool register)
        {
            _name = name;
            isAsset = StubEngine.BuildingAsset;
            sceneHandle = isAsset ? 0 : StubEngine.ActiveHandle;
            AttachRaw(rect ? new RectTransform() : new Transform());
            if (register) StubEngine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored as the tag here, whereas Unity throws when the tag is not defined
        /// in the tag manager.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        /// <summary>
        /// Any integer is stored here, whereas Unity logs an error for a layer outside 0 to 31 and
        /// does not set it.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfRaw; } }
        // Prefab assets are never active in a hierarchy, as in Unity.
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent)
                    if (!t.go.activeSelfRaw) return false;
                return !isAsset;
            }
        }
        public bool CompareTag(string tag) { return _tag == tag; }
        public UnityEngine.SceneManagement.Scene scene { get { return StubEngine.SceneOf(sceneHandle); } }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            bool was = activeInHierarchy;
            List<GameObject> before = was ? StubEngine.ActiveSubtree(this) : null;
            activeSelfRaw = value;
            bool now = activeInHierarchy;
            if (!was && now) StubEngine.Activate(this);
            else if (was && !now) StubEngine.Deactivate(before);
        }

        // ---- components ----

        internal void AttachRaw(Component c)
        {
            c.go = this;
            components.Add(c);
            StubEngine.Attached(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            if (type == typeof(Transform)) return transform;
            var c = (Component)StubEngine.Create(type);
            AttachRaw(c);
            if (c is MonoBehaviour mb && activeInHierarchy) StubEngine.Wake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Component c in Collect(typeof(T), true, includeInactive)) return (T)(object)c;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Collect(typeof(T), true, includeInactive).ConvertAll(c => (T)(object)c).ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, true, includeInactive).ToArray(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
                if (t.go.activeInHierarchy)
                    foreach (Component c in t.go.components)
                        if (c is T r) return r;
            return default(T);
        }

        // Depth first: this object, then its children in order; inactive objects only when asked for.
        internal List<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInto(this, type, children, includeInactive, true, list);
            return list;
        }
        // The object asked is always searched (as Unity does, even when inactive); below it, an object switched off
        // (and all under it) is left out unless includeInactive.
        static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, bool asked, List<Component> list)
        {
            if (!includeInactive && children && !asked && !go.activeSelfRaw) return;
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c)) list.Add(c);
            if (!children) return;
            foreach (Transform t in go.transform.children.ToArray())
                CollectInto(t.go, type, true, includeInactive, false, list);
        }

        // ---- messages ----

        // ---- find ----

        // "name" anywhere, or a path "a/b" ("/a/b" from a root); active objects only.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in StubEngine.LiveObjects())
            {
                if (go.destroyed || !go.activeInHierarchy || go._name != parts[0]) continue;
                if (name.StartsWith("/") && go.transform._parent != null) continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (Transform c in t.children)
                        if (c.go._name == parts[i] && c.go.activeInHierarchy) { next = c; break; }
                    t = next;
                }
                if (t != null) return t.go;
            }
            return null;
        }
    }
}
