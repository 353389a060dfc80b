// Stand-in for the SDK's own GameObject and component, DalmevanSauceBehaviour: the object kept
// across scenes on which the SDK runs its coroutines.
using System;
using System.Collections;
using UnityEngine;

namespace Dalmevan.Sauce
{
    public class DalmevanSauceBehaviour : MonoBehaviour
    {
        static DalmevanSauceBehaviour _instance;

        // Makes the SDK's object, or makes it again when it was destroyed (a new play session).
        internal static DalmevanSauceBehaviour EnsureInstance()
        {
            if (_instance == null)
            {
                var sdkObject = new GameObject("DalmevanSauce");
                DontDestroyOnLoad(sdkObject);
                _instance = sdkObject.AddComponent<DalmevanSauceBehaviour>();
            }
            return _instance;
        }

        public static void InvokeCoroutine(IEnumerator coroutine)
        {
            EnsureInstance().StartCoroutine(coroutine);
        }

        // Calls the action at the next frame, as an answer of a service would arrive.
        internal static void InvokeNextFrame(Action action)
        {
            InvokeCoroutine(NextFrame(action));
        }

        static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
