// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: the parts attached to a
// GameObject, the enabled flag, coroutines and Invoke. EngineHost sends the messages.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [System.NonSerialized] internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef?.transform;

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        // Turning it off calls OnDisable (if it was active and enabled) but keeps its coroutines.
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by EngineHost.
        [System.NonSerialized] internal bool awoken;
        [System.NonSerialized] internal bool started;
        [System.NonSerialized] internal bool onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        // Finds the IEnumerator method by name (private and inherited ones too).
        public Coroutine StartCoroutine(string methodName)
        {
            if (!EngineHost.CanStartCoroutine(this))
            {
                return null;
            }
            MethodInfo method = EngineHost.FindMethod(GetType(), methodName);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, null);
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        // Stops every coroutine started on this component under that method name.
        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutines(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }
    }
}
