// Stand-in for the Unity engine: coroutines and Invoke. A coroutine runs to its first yield at once;
// null waits a frame, WaitForSeconds waits scaled game time, WaitForEndOfFrame waits for the end of the
// frame, an AsyncOperation or WWW waits until it is done. They stop with their object.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool finished;
        internal int waitFrame;         // not before this frame
        internal double waitTime;       // not before this game time
        internal bool waitEndOfFrame;
        internal object waitOn;         // AsyncOperation or WWW

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    internal static class Coroutines
    {
        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal double time;
            internal int frame;
        }

        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.finished)
            {
                co.finished = true;
                return;
            }
            object y = co.routine.Current;
            co.waitFrame = Time.frames + 1;
            co.waitTime = 0;
            co.waitEndOfFrame = false;
            co.waitOn = null;
            // Any yielded value other than WaitForSeconds, WaitForEndOfFrame, an AsyncOperation or
            // a WWW waits only one frame in this stub, and that includes a yielded Coroutine; in
            // Unity, yielding a Coroutine waits until that coroutine finishes.
            if (y is WaitForSeconds) co.waitTime = Time.now + ((WaitForSeconds)y).seconds;
            else if (y is WaitForEndOfFrame)
            {
                co.waitEndOfFrame = true;
                if (EngineHost.inFrame && !EngineHost.endOfFrame) co.waitFrame = Time.frames;
            }
            else if (y is AsyncOperation || y is WWW) co.waitOn = y;
        }

        static bool IsDone(object o)
        {
            AsyncOperation op = o as AsyncOperation;
            return op != null ? op.isDone : ((WWW)o).isDone;
        }

        // The frame's coroutine pass (after Update) or its end-of-frame pass.
        internal static void Resume(bool endOfFrame)
        {
            int n = running.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine co = running[i];
                if (co.finished || co.waitEndOfFrame != endOfFrame || Time.frames < co.waitFrame) continue;
                if (Time.now + 1e-5 < co.waitTime) continue;
                if (co.waitOn != null && !IsDone(co.waitOn)) continue;
                Advance(co);
            }
            running.RemoveAll(c => c.finished);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in running)
                if (ReferenceEquals(co.owner, owner) && co.methodName == methodName) co.finished = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
                if (ReferenceEquals(co.owner, owner)) co.finished = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay)
        {
            invokes.Add(new Invocation { owner = owner, methodName = methodName, time = Time.now + delay, frame = Time.frames });
        }

        internal static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (Time.frames <= inv.frame || Time.now + 1e-5 < inv.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Messages.Call(inv.owner, inv.methodName);
            }
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            invokes.RemoveAll(inv => ReferenceEquals(inv.owner, owner));
        }

        internal static void Clear()
        {
            running.Clear();
            invokes.Clear();
        }
    }
}
