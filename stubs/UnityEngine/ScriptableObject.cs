// Stand-in for UnityEngine's ScriptableObject: a data asset created by CreateInstance (or by
// Resources from its JSON file). No messages are sent to it (none of the game's assets has any).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
