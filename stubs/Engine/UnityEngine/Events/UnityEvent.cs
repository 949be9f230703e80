// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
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
        protected Delegate[] Prepare() => Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() { foreach (UnityAction a in Prepare()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Prepare()) a(arg0); }
    }
}
