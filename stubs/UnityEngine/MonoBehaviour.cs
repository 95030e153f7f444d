// Stand-in for the game engine (Unity's legacy API): scripts, their messages, coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override void Awoken() { Engine.Call(this, "Awake"); }
        internal override void Enabled() { Engine.Call(this, "OnEnable"); }
        internal override void Disabled() { Engine.Call(this, "OnDisable"); }
        internal override void Destroyed() { Engine.Call(this, "OnDestroy"); }

        internal override void Cloned()
        {
            // The copy starts its own life: no shared coroutines, no inherited lifecycle flags.
            coroutines = new List<Coroutine>();
            awoken = false;
            started = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return Start((IEnumerator)Engine.Invoke(this, methodName, value), methodName);
        }

        private Coroutine Start(IEnumerator routine, string methodName)
        {
            var c = new Coroutine(this, routine, methodName);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName)) c.done = true;
        }

        public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.done = true; }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Timer(this, methodName, Time.time + time)); }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool done;
        private object waitFor;
        private float resumeAt;
        private int startedFrame;
        private bool begun;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            routines.Push(routine);
            startedFrame = Engine.frameCount;
        }

        private bool Waiting()
        {
            if (waitFor is WaitForSeconds) return Time.time < resumeAt;
            if (waitFor is AsyncOperation op) return !op.isDone;
            if (waitFor is WWW www) return !www.isDone;
            if (waitFor is Coroutine c) return !c.done;
            return Engine.frameCount == startedFrame;
        }

        /// <summary>Runs the routine up to its next yield, unless what it waits for is not over.</summary>
        internal void Step()
        {
            if (done || (begun && Waiting())) return;
            begun = true;
            while (routines.Count > 0)
            {
                bool more;
                try
                {
                    more = routines.Peek().MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    routines.Pop();
                    continue;
                }
                waitFor = routines.Peek().Current;
                startedFrame = Engine.frameCount;
                if (waitFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (waitFor is IEnumerator nested)
                {
                    routines.Push(nested);
                    continue;
                }
                return;
            }
            done = true;
        }

        internal bool Alive { get { return !done && owner && owner.gameObject.activeInHierarchy; } }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Only isDone is kept here. Unity's AsyncOperation also reports progress, priority and
        /// allowSceneActivation.
        /// </summary>
        public bool isDone { get; internal set; }
    }
}
