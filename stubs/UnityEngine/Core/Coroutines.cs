// Stand-in for the engine's coroutine scheduler (yield null, WaitForSeconds) and Invoke timers, on simulated time.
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
        internal IEnumerator routine;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool yieldInFixed, done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        // Runs to the first yield at once, as the engine does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; running.Remove(c); return; }
            // Any yielded value but WaitForSeconds, a Coroutine or an IEnumerator included, is
            // treated as yield null here; Unity waits for a yielded Coroutine to finish and runs a
            // yielded IEnumerator as a nested coroutine.
            c.resumeAt = c.routine.Current is WaitForSeconds ws ? Time.time + ws.seconds : 0f;
            c.yieldFrame = Time.frameCount; c.yieldInFixed = Time.inFixed;
        }

        // After Update: a yield from an earlier frame (or from this frame's fixed steps) goes on once its wait is over.
        internal static void Resume()
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; running.Remove(c); continue; }
                if ((c.yieldFrame < Time.frameCount || c.yieldInFixed) && Time.time >= c.resumeAt - 1e-5f) Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (var c in running.Where(c => c.owner == (object)owner).ToList()) { c.done = true; running.Remove(c); }
        }

        internal static void Clear() { running.Clear(); }
    }

    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour mb; public string name; public float due; }
        static readonly List<Entry> list = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string name, float time) => list.Add(new Entry { mb = mb, name = name, due = Time.time + time });
        internal static void Cancel(MonoBehaviour mb) => list.RemoveAll(e => e.mb == (object)mb);
        internal static void Clear() => list.Clear();

        internal static void Run()
        {
            foreach (var e in list.ToArray())
            {
                if (e.due > Time.time + 1e-5f) continue;
                list.Remove(e);
                if (e.mb.destroyed) continue;
                var m = Messages.Find(e.mb.GetType(), e.name, 0);
                if (m != null) Messages.Invoke(m, e.mb, null);
                else Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }
    }
}
