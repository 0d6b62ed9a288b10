// Stand-in for Unity's coroutines, yield instructions (WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate,
// CustomYieldInstruction, nested IEnumerators, Coroutine, AsyncOperation) and MonoBehaviour.Invoke, all on the
// simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // What it waits for: kind, the frame it yielded in, and the value.
        internal Wait wait;
        internal int frame;
        internal double until;
        internal object on;
        internal Coroutine() { }
    }

    internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Custom, Routine, Operation }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        sealed class Invocation { public MonoBehaviour owner; public string name; public double due; public float rate; public int frame; public bool cancelled; }
        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static void Clear() { running.Clear(); invokes.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.go == null || !owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running)
                if (c.owner == (object)owner && !c.done && match(c)) c.done = true;
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.frame = Time.frameCount;
                c.on = y;
                if (y is CustomYieldInstruction custom)
                {
                    bool waiting;
                    try { waiting = custom.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                    if (!waiting) continue;
                    c.wait = Wait.Custom;
                }
                else if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                else if (y is WaitForSeconds w) { c.wait = Wait.Seconds; c.until = Time.timeRaw + w.seconds; }
                else if (y is WaitForEndOfFrame) { c.wait = Wait.EndOfFrame; if (!StubEngine.InFrame || StubEngine.InEndOfFrame) c.frame++; }
                else if (y is WaitForFixedUpdate) c.wait = Wait.FixedUpdate;
                else if (y is Coroutine) c.wait = Wait.Routine;
                else if (y is AsyncOperation) c.wait = Wait.Operation;
                else c.wait = Wait.Frame;
                return;
            }
        }

        // A coroutine that yielded this one goes on at once.
        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine w in running.ToArray())
                if (!w.done && w.wait == Wait.Routine && w.on == c) Step(w);
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.frame) return false;
            switch (c.wait)
            {
                case Wait.Seconds: return Time.timeRaw + 1e-5 >= c.until;
                case Wait.Custom: return !((CustomYieldInstruction)c.on).keepWaiting;
                case Wait.Routine: return ((Coroutine)c.on).done;
                case Wait.Operation: return ((AsyncOperation)c.on).isDone;
                default: return true;
            }
        }

        // One pass over the coroutines waiting for `kind` (EndOfFrame and FixedUpdate have their own passes; the
        // main pass after Update resumes everything else).
        internal static void Resume(Wait? kind)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                bool mine = kind.HasValue ? c.wait == kind.Value : c.wait != Wait.EndOfFrame && c.wait != Wait.FixedUpdate;
                if (!mine) continue;
                if (c.wait == Wait.EndOfFrame ? Time.frameCount >= c.frame : Ready(c)) Step(c);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void StopOwnedBy(MonoBehaviour mb)
        {
            foreach (Coroutine c in running)
                if (c.owner == (object)mb) c.done = true;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, name = name, due = Time.timeRaw + time, rate = rate, frame = Time.frameCount });
        }

        internal static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.cancelled) continue;
                if (i.owner.destroyed) { i.cancelled = true; continue; }
                if (Time.frameCount <= i.frame || Time.timeRaw + 1e-5 < i.due) continue;
                if (i.rate > 0f) i.due += i.rate; else i.cancelled = true;
                MethodInfo m = StubEngine.FindMethod(i.owner.GetType(), i.name, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called."); continue; }
                StubEngine.Call(i.owner, m, null);
            }
            invokes.RemoveAll(i => i.cancelled);
        }
    }
}
