// Stand-in for the Unity engine (UnityEngine): YieldInstruction, WaitForSeconds, AsyncOperation, Coroutine and the coroutine runner.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // a scene load started by Application.LoadLevelAsync; Engine.Step advances it
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        internal int stage;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        // runs the first step at once, as Unity does
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            if (routine == null) { co.done = true; return co; }
            if (owner.destroyed || (object)owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true; return co;
            }
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) running.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); co.done = true; return; }
                if (co.done) return;                       // stopped itself
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;                              // a finished inner routine resumes its caller at once
                }
                object y = top.Current;
                if (y is IEnumerator inner && !ReferenceEquals(inner, top)) { co.stack.Push(inner); continue; }
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.resumeTime;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;                      // null or anything else: next frame
            }
        }

        internal static void Tick()
        {
            int n = running.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine co = running[i];
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.yieldFrame == Time.frameCount || !Ready(co)) continue;
                Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in running)
                if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName)) co.done = true;
        }
        internal static void Clear() { foreach (Coroutine co in running) co.done = true; running.Clear(); }
    }
}
