// Unity engine stand-in: message calls by name (Awake, Update, SendMessage, animation events) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.GetParameters().Length > 1 || m.IsGenericMethodDefinition) continue;
                    if (found == null || (m.GetParameters().Length == 0)) found = m;
                }
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        public static bool Has(MonoBehaviour mb, string name) => Find(mb.GetType(), name) != null;

        // Calls the method and returns what it returned (exceptions are reported like Unity's console does).
        public static object Call(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return null;
            return Run(mb, m, value);
        }

        public static bool Invoke(MonoBehaviour mb, string name, object value, bool withArgument)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return false;
            object result = Run(mb, m, withArgument ? value : null);
            if (result is IEnumerator routine) mb.StartCoroutine(routine);
            return true;
        }

        static object Run(MonoBehaviour mb, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = Array.Empty<object>();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                object arg = value;
                if (value is AnimationEvent ae && pt != typeof(AnimationEvent))
                    arg = pt == typeof(int) ? ae.intParameter : pt == typeof(float) ? ae.floatParameter : pt == typeof(string) ? ae.stringParameter : null;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                else if (arg != null && !pt.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, pt);
                args = new[] { arg };
            }
            return Host.Guard(() => m.Invoke(mb, args), mb, m.Name);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        internal int lastFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        bool Waiting()
        {
            // Only a WaitForSeconds, another Coroutine or a WWW holds the routine back in this
            // stub. Anything else it yields resumes it at the next frame's coroutine pass. For
            // null this matches Unity, but Unity holds the routine for other instructions too,
            // such as an AsyncOperation until it is done.
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time < resumeAt;
                case Coroutine c: return !c.done;
                case WWW w: return !w.isDone;
                default: return false;
            }
        }

        // Runs the routine up to its next yield; returns false once it has finished.
        internal void Advance()
        {
            if (done || Waiting()) return;
            lastFrame = Host.FrameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more = false;
                object current = null;
                bool failed = false;
                Host.Guard(() => { more = top.MoveNext(); current = more ? top.Current : null; return null; }, owner, "coroutine", () => failed = true);
                if (failed) { Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                waitingOn = current;
                switch (current)
                {
                    case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
                    case IEnumerator nested: stack.Push(nested); waitingOn = null; continue;
                    default: return;
                }
            }
        }
    }
}
