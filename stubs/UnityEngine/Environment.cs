// Stand-in for UnityEngine's Screen, Application (+RuntimePlatform) and Debug: a fixed editor-like
// environment; log messages go to the console as they happen.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed in this stub; Unity reports the current screen or window size in pixels.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxEditor = 16,
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;
        public static string identifier => "com.example.pottery";
        public static string version => "1.0";
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(Text(message));
        }

        public static void Log(object message, Object context)
        {
            // The context is ignored here; Unity uses it to link the console entry to that object.
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + Text(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + Text(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        // An exception thrown by a message, a coroutine or an Invoke: logged, and the loop goes on.
        internal static void ReportException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            // The reflection frames of the message call are left out.
            var lines = new System.Collections.Generic.List<string> { "Exception: " + e.GetType().Name + ": " + e.Message };
            foreach (string frame in (e.StackTrace ?? "").Split('\n'))
            {
                if (frame.Trim().Length > 0 && !frame.Contains("System.Reflection.") && !frame.Contains("InvokeStub_"))
                {
                    lines.Add(frame.TrimEnd('\r'));
                }
            }
            Write(string.Join(Environment.NewLine, lines));
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(string line)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }
    }
}
