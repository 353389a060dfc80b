// Stand-in for the SDK's logger, DalmevanLog: "[tag] message" through Debug.Log / Debug.LogWarning.
using UnityEngine;

namespace Dalmevan.Sauce.Internal
{
    public static class DalmevanLog
    {
        public static void Log(string tag, string message)
        {
            Debug.Log($"[{tag}] {message}");
        }

        public static void LogW(string tag, string message)
        {
            Debug.LogWarning($"[{tag}] {message}");
        }
    }
}
