// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): runtime listeners plus scene-wired persistent calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // What the inspector stores for an event: a target object and a public method name, with an optional fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        // Runtime listeners belong to this event object only: a copy made by Instantiate starts without them, as in the engine.
        [NonSerialized] object m_Owner;
        [NonSerialized] List<Delegate> m_Calls;

        List<Delegate> Calls
        {
            get
            {
                if (!ReferenceEquals(m_Owner, this) || m_Calls == null) { m_Owner = this; m_Calls = new List<Delegate>(); }
                return m_Calls;
            }
        }
        protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }
        protected void RemoveCall(Delegate d) => Calls.RemoveAll(x => x.Equals(d));
        public void RemoveAllListeners() => Calls.Clear();

        // Host side: wires the event the way a scene's inspector does (copied by Instantiate, target remapped into the copy).
        public void AddPersistentListener(Object target, string methodName)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentListener(Object target, string methodName, object argument)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public int listenerCount => Calls.Count;

        protected Delegate[] Prepare(object[] args)
        {
            foreach (var pc in m_PersistentCalls.ToArray())
            {
                if (pc.target == null || string.IsNullOrEmpty(pc.methodName)) continue;
                object[] pass = pc.hasArgument ? new[] { pc.argument } : args;
                MethodInfo m = null;
                foreach (var mi in pc.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                    if (mi.Name == pc.methodName && mi.GetParameters().Length == pass.Length) { m = mi; break; }
                if (m == null && !pc.hasArgument) { m = pc.target.GetType().GetMethod(pc.methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null); pass = null; }
                if (m == null) { Debug.LogError("Invalid method " + pc.methodName + " on " + pc.target); continue; }
                try { m.Invoke(pc.target, pass); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (UnityAction a in Prepare(new object[0])) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Prepare(new object[] { arg0 })) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Prepare(new object[] { arg0, arg1 })) a(arg0, arg1); }
    }
}
