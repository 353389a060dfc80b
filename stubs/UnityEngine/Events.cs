// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T> with runtime
// listeners only (no persistent, inspector-wired calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a cloned event starts without them, as in Unity.
        [NonSerialized]
        private List<Delegate> _listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Listeners.Add(call);
            }
        }

        // Calls the listeners present when Invoke starts.
        protected void InvokeCalls(Action<Delegate> call)
        {
            foreach (Delegate listener in Listeners.ToArray())
            {
                call(listener);
            }
        }

        private List<Delegate> Listeners
        {
            get { return _listeners ??= new List<Delegate>(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            InvokeCalls(d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
