// The stand-in engine's own driver (no Unity counterpart): the simulated frame loop at 1/60 s, the objects alive,
// the lifecycle messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy …) found by
// reflection, destroys at the end of the frame, prefab assets, and a main-thread task scheduler so that game code's
// task continuations run on the main thread in a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class StubEngine
    {
        public const float FrameTime = 1f / 60f;

        public static event Action FixedStep;   // once a frame right after FixedUpdate: physics
        public static event Action UpdateStep;  // once a frame right after Update, before coroutines: tweens
        public static event Action Resetting;   // raised by Reset(): libraries drop their running state

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static bool dirty;
        static int assetDepth;

        internal static bool InFrame, InEndOfFrame;
        internal static bool BuildingAsset { get { return assetDepth > 0; } }
        internal static List<GameObject> LiveObjects() { return live; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        // ---- the frame ----

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) RunFrame();
        }

        public static void RunFrame() { OnMain(Frame); }

        static void Frame()
        {
            InFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                RunStarts();
                ForEachRunning(mb => mb.fixedUpdate);
                Raise(FixedStep);
                Coroutines.Resume(Wait.FixedUpdate);
                RunStarts();
                ForEachRunning(mb => mb.update);
                Raise(UpdateStep);
                scheduler.Drain();
                Coroutines.Resume(null);
                Coroutines.RunInvokes();
                ForEachRunning(mb => mb.lateUpdate);
                InEndOfFrame = true;
                Coroutines.Resume(Wait.EndOfFrame);
                InEndOfFrame = false;
                ProcessDestroys();
                ProcessSceneLoads();
            }
            finally { InFrame = InEndOfFrame = false; }
        }

        static void ForEachRunning(Func<MonoBehaviour, Action> message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                Action a = message(mb);
                if (a == null || !mb.started || !mb.onEnabled || mb.destroyed) continue;
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Raise(Action ev)
        {
            if (ev == null) return;
            foreach (Action a in ev.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in pendingStarts.ToArray())
            {
                if (mb.destroyed) { pendingStarts.Remove(mb); continue; }
                if (!mb.onEnabled) continue;
                pendingStarts.Remove(mb);
                mb.startQueued = false;
                mb.started = true;
                MethodInfo start = MessagesOf(mb.GetType()).Start;
                if (start == null) continue;
                object r = Call(mb, start, null);
                if (r is IEnumerator routine && mb.go.activeInHierarchy) Coroutines.Start(mb, routine, null);
            }
        }

        /// <summary>Runs game code from outside the frame loop (the player's `call`, tests) as engine work on the
        /// main thread: task continuations it starts come back to the main-thread queue, and a scene load it asks
        /// for happens when it returns, as at the end of a frame.</summary>
        /// <summary>Runs an action once, at the UpdateStep of the next frame (a plug-in's answer that comes a
        /// frame after it was asked for). Reset drops what is still waiting.</summary>
        internal static void Later(Action action)
        {
            int askedAt = Time.frameCount;
            Action step = null;
            step = () =>
            {
                if (Time.frameCount <= askedAt) return;
                UpdateStep -= step;
                waitingLater.Remove(step);
                action();
            };
            waitingLater.Add(step);
            UpdateStep += step;
        }
        static readonly List<Action> waitingLater = new List<Action>();

        /// <summary>A plug-in's set-up: the first call runs `ready` a frame later; calls after it do nothing until
        /// the plug-in's Resetting handler clears `started`.</summary>
        internal static void InitOnce(ref bool started, Action ready)
        {
            if (started) return;
            started = true;
            Later(ready);
        }

        /// <summary>A full-screen ad or video takes the app's focus while it is up: the loss now, and at the next
        /// frame the return, then `closed` (the ad's close callbacks).</summary>
        internal static void FocusTakenUntilLater(Action closed)
        {
            SendApplicationFocus(false);
            Later(() => { SendApplicationFocus(true); closed(); });
        }

        public static void RunOnMain(Action action)
        {
            OnMain(() =>
            {
                deferLoads++;
                try { action(); }
                finally { deferLoads--; }
                if (deferLoads == 0 && !InFrame && pendingLoad.HasValue)
                {
                    var p = pendingLoad.Value;
                    pendingLoad = null;
                    LoadNow(p.Key, p.Value);
                }
            });
        }
        static int deferLoads;

        // Runs engine work inside a task on the main-thread scheduler, with a synchronization context that posts to
        // it, so that ContinueWith/await in game code come back to the main thread on a later frame.
        static int mainDepth;
        static Thread mainThread;
        static void OnMain(Action body)
        {
            if (mainDepth > 0) { body(); return; }
            SynchronizationContext previous = SynchronizationContext.Current;
            mainThread = Thread.CurrentThread;
            mainDepth++;
            SynchronizationContext.SetSynchronizationContext(context);
            var task = new Task(body);
            try { task.RunSynchronously(scheduler); }
            finally
            {
                mainDepth--;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        sealed class MainScheduler : TaskScheduler
        {
            readonly List<KeyValuePair<object, int>> queue = new List<KeyValuePair<object, int>>();

            protected override void QueueTask(Task task) { Enqueue(task); }
            internal void Enqueue(object work) { lock (queue) queue.Add(new KeyValuePair<object, int>(work, Time.frameCount)); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread == mainThread && mainDepth > 0 && TryExecuteTask(task);
            }
            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (queue)
                {
                    var l = new List<Task>();
                    foreach (var w in queue) if (w.Key is Task t) l.Add(t);
                    return l;
                }
            }
            internal void Clear() { lock (queue) queue.Clear(); }

            // Runs the work queued before this frame.
            internal void Drain()
            {
                var now = new List<object>();
                lock (queue)
                {
                    queue.RemoveAll(w => { if (w.Value < Time.frameCount) { now.Add(w.Key); return true; } return false; });
                }
                foreach (object w in now)
                {
                    if (w is Task t) TryExecuteTask(t);
                    else
                    {
                        try { ((Action)w)(); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
            }
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { scheduler.Enqueue((Action)(() => d(state))); }
            public override void Send(SendOrPostCallback d, object state) { d(state); }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        static readonly MainScheduler scheduler = new MainScheduler();
        static readonly MainContext context = new MainContext();

        // ---- public helpers for the player, the tests and the other stand-ins ----

        /// <summary>Live root objects (the scene's and DontDestroyOnLoad ones), in creation order.</summary>
        public static List<GameObject> RootObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in live)
                if (!go.destroyed && go.transform._parent == null) list.Add(go);
            return list;
        }

        public static void SendApplicationFocus(bool focus) { RunOnMain(() => Broadcast("OnApplicationFocus", focus)); }

        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.go.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, arg);
                if (m != null) Call(mb, m, arg);
            }
        }

        /// <summary>Calls `message` on every enabled MonoBehaviour of an active object (physics messages).</summary>
        internal static void Send(GameObject go, string message, object arg)
        {
            if (go == null || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.enabledRaw || mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, arg);
                if (m != null) Call(mb, m, arg);
            }
        }

        /// <summary>Makes a prefab asset: every object made while `build` runs is an asset (no messages, in no
        /// scene); its unset serialized references then get placeholders inside the asset.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            assetDepth++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                var objects = new List<GameObject>();
                foreach (Transform t in Subtree(root.transform)) objects.Add(t.go);
                FillPlaceholders(objects, null);
                return root;
            }
            finally { assetDepth--; }
        }

        /// <summary>Tests: destroys every object (without messages), forgets the loaded scene, sets the clock to 0
        /// and reloads PlayerPrefs. Subscribers of the events above are kept.</summary>
        public static void Reset()
        {
            foreach (GameObject go in live)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            live.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            scheduler.Clear();
            pendingLoad = null;
            deferredWakes = null;
            foreach (Action step in waitingLater) UpdateStep -= step;
            waitingLater.Clear();
            asyncLoads.Clear();
            activeScene = default(UnityEngine.SceneManagement.Scene);
            ActiveHandle = 0;
            UnityEngine.SceneManagement.SceneManager.ClearHandlers();
            Time.Reset();
            Input.Reset();
            UnityEngine.Random.StubReset();
            PlayerPrefs.Reload();
            QuitRequested = false;
            Raise(Resetting);
        }

        // ---- object registry and lifecycle ----

        internal static void Register(GameObject root)
        {
            if (root.isAsset) return;
            foreach (Transform t in Subtree(root.transform)) live.Add(t.go);
        }

        internal static void Attached(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.go.isAsset) return;
            Messages m = MessagesOf(mb.GetType());
            if (m.Update != null) mb.update = (Action)m.Update.CreateDelegate(typeof(Action), mb);
            if (m.FixedUpdate != null) mb.fixedUpdate = (Action)m.FixedUpdate.CreateDelegate(typeof(Action), mb);
            if (m.LateUpdate != null) mb.lateUpdate = (Action)m.LateUpdate.CreateDelegate(typeof(Action), mb);
            behaviours.Add(mb);
        }

        static bool Running(MonoBehaviour mb) { return !mb.destroyed && !mb.go.destroyed && mb.go.activeInHierarchy; }

        // Awake (once), then OnEnable if enabled; Start waits for the next Start pass.
        internal static void Wake(MonoBehaviour mb)
        {
            // While a scene is built, its scripts wait until the builder has wired them and placeholders are
            // filled, as Unity sets serialized fields before Awake.
            if (deferredWakes != null && !mb.awoken)
            {
                if (!deferredWakes.Contains(mb)) deferredWakes.Add(mb);
                return;
            }
            Messages m = MessagesOf(mb.GetType());
            if (!mb.awoken)
            {
                mb.awoken = true;
                if (m.Awake != null) Call(mb, m.Awake, null);
            }
            if (mb.enabledRaw && !mb.onEnabled && Running(mb))
            {
                mb.onEnabled = true;
                if (m.OnEnable != null) Call(mb, m.OnEnable, null);
            }
            if (!mb.started && !mb.startQueued && !mb.destroyed)
            {
                mb.startQueued = true;
                pendingStarts.Add(mb);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!Running(mb)) return;
            if (mb.enabledRaw) Wake(mb);
            else if (mb.onEnabled)
            {
                mb.onEnabled = false;
                MethodInfo d = MessagesOf(mb.GetType()).OnDisable;
                if (d != null) Call(mb, d, null);
            }
        }

        // The object and its descendants that are active in the hierarchy, parents first.
        internal static List<GameObject> ActiveSubtree(GameObject go)
        {
            var list = new List<GameObject>();
            AddActive(go, list);
            return list;
        }
        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelfRaw) return;
            list.Add(go);
            foreach (Transform c in go.transform.children) AddActive(c.go, list);
        }

        internal static List<Transform> Subtree(Transform t)
        {
            var list = new List<Transform> { t };
            for (int i = 0; i < list.Count; i++) list.InsertRange(i + 1, list[i].children);
            return list;
        }

        internal static void Activate(GameObject root)
        {
            if (root.isAsset || root.destroyed) return;
            foreach (GameObject go in ActiveSubtree(root))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Wake(mb);
        }

        internal static void Deactivate(List<GameObject> wereActive)
        {
            foreach (GameObject go in wereActive)
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    Coroutines.StopOwnedBy(mb);
                    if (!mb.onEnabled) continue;
                    mb.onEnabled = false;
                    MethodInfo d = MessagesOf(mb.GetType()).OnDisable;
                    if (d != null) Call(mb, d, null);
                }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.timeRaw + t : double.MinValue));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                var due = new List<Object>();
                destroyQueue.RemoveAll(d => { if (d.Value <= Time.timeRaw + 1e-5) { due.Add(d.Key); return true; } return false; });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            Compact();
        }

        static void Compact()
        {
            if (!dirty) return;
            dirty = false;
            live.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            dirty = true;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(ActiveSubtree(go));
                List<Transform> all = Subtree(go.transform);
                foreach (Transform t in all)
                    foreach (Component c in t.go.components.ToArray())
                        if (c is MonoBehaviour mb) Destroyed(mb);
                go.transform.SetParentRaw(null);
                foreach (Transform t in all)
                {
                    t.go.destroyed = true;
                    foreach (Component c in t.go.components) c.destroyed = true;
                }
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        MethodInfo d = MessagesOf(mb.GetType()).OnDisable;
                        if (d != null) Call(mb, d, null);
                    }
                    Destroyed(mb);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Destroyed(MonoBehaviour mb)
        {
            Coroutines.StopOwnedBy(mb);
            if (!mb.awoken || mb.destroyed) return;
            MethodInfo d = MessagesOf(mb.GetType()).OnDestroy;
            if (d != null) Call(mb, d, null);
        }

        // ---- reflection ----

        sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
        }
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        static Messages MessagesOf(Type t)
        {
            if (messageCache.TryGetValue(t, out Messages m)) return m;
            m = new Messages
            {
                Awake = FindMethod(t, "Awake", null, true), OnEnable = FindMethod(t, "OnEnable", null, true),
                Start = FindMethod(t, "Start", null, true), FixedUpdate = FindVoid(t, "FixedUpdate"),
                Update = FindVoid(t, "Update"), LateUpdate = FindVoid(t, "LateUpdate"),
                OnDisable = FindMethod(t, "OnDisable", null, true), OnDestroy = FindMethod(t, "OnDestroy", null, true),
            };
            messageCache[t] = m;
            return m;
        }

        static MethodInfo FindVoid(Type t, string name)
        {
            MethodInfo m = FindMethod(t, name, null, true);
            return m != null && m.ReturnType == typeof(void) ? m : null;
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        /// <summary>A method of the component's class (any access, base classes too, not the engine's own) that
        /// takes no argument or one that `arg` fits; the one taking the argument first.</summary>
        internal static MethodInfo FindMethod(Type type, string name, object arg, bool noArgs = false)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (!methodCache.TryGetValue(key, out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                found = list.ToArray();
                methodCache[key] = found;
            }
            MethodInfo none = null;
            foreach (MethodInfo m in found)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; continue; }
                if (noArgs) continue;
                Type p = ps[0].ParameterType;
                if (arg == null ? !p.IsValueType : p.IsInstanceOfType(arg)) return m;
            }
            return none;
        }

        /// <summary>Calls a game method; what it throws is logged, as Unity does, and the loop goes on.</summary>
        internal static object Call(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // The game's own classes are in the global namespace; UnityEngine and the other stand-ins are not.
        internal static bool IsGameType(Type t) { return t.Namespace == null; }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        // What Unity's serializer keeps: primitives, enums, strings, engine structs, Object references, [Serializable]
        // classes and structs, and one-dimensional arrays or List<T> of those.
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.IsValueType) return (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) || t.IsDefined(typeof(SerializableAttribute), false);
            return IsPlainSerializable(t);
        }
        static bool IsElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
        }

        internal static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace != null && t.Namespace.StartsWith("System"));
        }
    }
}
