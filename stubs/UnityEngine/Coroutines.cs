// Stand-in for the Unity engine, not Unity's code: coroutines run to their first yield when
// started; null resumes next frame, WaitForSeconds by Time.time, WaitForEndOfFrame at the end of
// the same frame, WaitUntil/WaitWhile are checked every frame, and a yielded Coroutine is waited for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal object wait;
        internal int yieldFrame;
        internal double resumeTime;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear()
        {
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, name = name };
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in running.ToArray())
                if (co.owner == owner && co.name == name)
                    Finish(co, false);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
                if (ReferenceEquals(co.owner, owner))
                    Finish(co, false);
        }

        static void Finish(Coroutine co, bool resumeParent)
        {
            if (co.done)
                return;
            co.done = true;
            running.Remove(co);
            foreach (Coroutine waiter in running.ToArray())
                if (waiter.wait == co && !waiter.done)
                {
                    if (resumeParent)
                        Advance(waiter);
                    else
                        waiter.wait = null;
                }
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Finish(co, true);
                return;
            }
            object current = co.routine.Current;
            co.yieldFrame = Engine.FrameCount;
            if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                current = Start(co.owner, nested, null);
            if (current is Coroutine child && child.done)
                current = null;
            if (current is WaitForSeconds w)
                co.resumeTime = Engine.Now + w.seconds;
            co.wait = current;
        }

        static bool Ready(Coroutine co)
        {
            if (co.done || Engine.FrameCount <= co.yieldFrame)
                return false;
            switch (co.wait)
            {
                case WaitForEndOfFrame _:
                case Coroutine _:
                    return false;
                case WaitForSeconds _:
                    return Engine.Now >= co.resumeTime - 1e-6;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        /// <summary>Resumes the coroutines that are due, in the order they were started.</summary>
        internal static void RunFramePass()
        {
            foreach (Coroutine co in running.ToArray())
            {
                bool ready;
                try
                {
                    ready = Ready(co);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co, false);
                    continue;
                }
                if (ready)
                    Advance(co);
            }
            Animator.RunClipEvents();
        }

        internal static void RunEndOfFramePass()
        {
            foreach (Coroutine co in running.FindAll(c => c.wait is WaitForEndOfFrame))
                if (!co.done && co.wait is WaitForEndOfFrame)
                    Advance(co);
        }
    }
}
