// Stand-in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in all.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                c.done = true;
                all.Remove(c);
            }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = cur;
                bool beforeEnd = EngineHost.phase != EngineHost.Phase.Idle && EngineHost.phase < EngineHost.Phase.EndOfFrame;
                c.waitFrame = cur is WaitForEndOfFrame && !beforeEnd ? Time.frameCount + 1 : Time.frameCount;
                if (cur is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
        }

        internal static void Tick()
        {
            bool end = EngineHost.phase == EngineHost.Phase.EndOfFrame;
            foreach (var c in all.ToList())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, end)) Step(c);
            }
        }

        static bool Ready(Coroutine c, bool end)
        {
            if (c.wait is WaitForEndOfFrame) return end && Time.frameCount >= c.waitFrame;
            if (end || Time.frameCount <= c.waitFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.waitUntil - 1e-4f;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }
    }
}
