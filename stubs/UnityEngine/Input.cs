// Stand-in for Unity's UnityEngine.Input: keys, mouse and touches come from the host (EngineHost.PressKey/SetMouse/SetTouches).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static bool[] s_mouse = new bool[3], s_mousePrev = new bool[3], s_mouseNext = new bool[3];
        static Touch[] s_touches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => s_touches.Length;
        public static Touch GetTouch(int index) => s_touches[index];
        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        public static bool GetMouseButton(int button) => s_mouse[button];
        public static bool GetMouseButtonDown(int button) => s_mouse[button] && !s_mousePrev[button];
        public static bool GetMouseButtonUp(int button) => !s_mouse[button] && s_mousePrev[button];

        internal static void PressKey(KeyCode key) => s_pendingKeys.Add(key);
        internal static void SetMouse(Vector3 position, bool held) { mousePosition = position; s_mouseNext[0] = held; }
        internal static void SetTouches(Touch[] touches) => s_touches = touches ?? new Touch[0];

        internal static void BeginFrame()
        {
            s_keysDown.Clear();
            s_keysDown.UnionWith(s_pendingKeys);
            s_pendingKeys.Clear();
            s_mousePrev = s_mouse;
            s_mouse = (bool[])s_mouseNext.Clone();
        }
        internal static void EndFrame() { }

        internal static void Reset()
        {
            s_pendingKeys.Clear();
            s_keysDown.Clear();
            s_mouse = new bool[3]; s_mousePrev = new bool[3]; s_mouseNext = new bool[3];
            s_touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
