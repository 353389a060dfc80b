// Stand-in for UnityEngine's Input, Touch and KeyCode: the mouse (button 0) and keys that the host
// feeds through EngineHost.Press/Move/Release/PressKey. The host feeds no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        internal static bool buttonHeld;
        internal static bool buttonDown;
        internal static bool buttonUp;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;

        public static int touchCount => 0;

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        // The Down/Up flags last one frame.
        internal static void EndFrame()
        {
            buttonDown = false;
            buttonUp = false;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            buttonHeld = false;
            mousePosition = Vector3.zero;
        }
    }
}
