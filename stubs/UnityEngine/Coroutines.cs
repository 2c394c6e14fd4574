// Stand-in for the Unity engine: yield instructions, Coroutine, and the coroutine/Invoke scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done, m_endOfFrame;
        internal int m_minFrame;
        internal double m_resumeTime;
        internal Coroutine m_waitFor;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal sealed class Invocation { public MonoBehaviour target; public MethodInfo method; public double due; }

        internal static readonly List<Coroutine> s_all = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        const double Eps = 1e-5;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            owner.m_hasRoutines = true;
            s_all.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.m_owner == (object)owner) co.m_done = true;
        }

        internal static void StopOwner(MonoBehaviour owner)
        {
            foreach (var c in s_all) if (c.m_owner == (object)owner) c.m_done = true;
            owner.m_hasRoutines = false;
        }

        /// <summary>Runs the routine up to its next wait.</summary>
        static void Advance(Coroutine co)
        {
            co.m_waitFor = null; co.m_resumeTime = 0; co.m_endOfFrame = false;
            while (!co.m_done)
            {
                var e = co.m_stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Lifecycle.Report(ex); co.m_done = true; return; }
                if (co.m_done) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { co.m_done = true; return; }
                    continue;
                }
                var y = e.Current;
                co.m_minFrame = Time.s_frame + 1;
                switch (y)
                {
                    case WaitForSeconds w: co.m_resumeTime = Time.s_time + w.m_seconds; return;
                    case WaitForEndOfFrame _: co.m_endOfFrame = true; return;
                    case Coroutine c: if (c.m_done) continue; co.m_waitFor = c; return;
                    case IEnumerator nested: co.m_stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        static bool Ready(Coroutine co) =>
            !co.m_done && !co.m_endOfFrame && Time.s_frame >= co.m_minFrame && co.m_resumeTime <= Time.s_time + Eps
            && (co.m_waitFor == null || co.m_waitFor.m_done);

        /// <summary>Frame phase after Update: due Invokes, then coroutines whose wait is over.</summary>
        internal static void RunDue()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (inv.due > Time.s_time + Eps || !s_invokes.Remove(inv)) continue;
                if (inv.target == null) continue;
                Lifecycle.Invoke(inv.method, inv.target, null);
            }
            foreach (var co in s_all.ToArray()) if (Ready(co)) Advance(co);
            s_all.RemoveAll(c => c.m_done);
        }

        internal static void RunEndOfFrame()
        {
            foreach (var co in s_all.ToArray()) if (co.m_endOfFrame && !co.m_done) Advance(co);
            s_all.RemoveAll(c => c.m_done);
        }

        internal static void Clear() { s_all.Clear(); s_invokes.Clear(); }
    }
}
