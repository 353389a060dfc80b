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

        protected void RemoveCall(Delegate call)
        {
            Listeners.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        // Calls the listeners present when Invoke starts; one removed meanwhile is skipped.
        protected void InvokeCalls(Action<Delegate> call)
        {
            if (Listeners.Count == 0)
            {
                return;
            }
            Delegate[] snapshot = Listeners.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                if (Listeners.Contains(snapshot[i]))
                {
                    call(snapshot[i]);
                }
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

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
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

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
