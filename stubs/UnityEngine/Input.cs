// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode (state set by the host through Engine).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        readonly TouchPhase _phase;
        readonly Vector2 _position;
        public Touch(TouchPhase phase, Vector2 position) { _phase = phase; _position = position; }
        public TouchPhase phase => _phase;
        public Vector2 position => _position;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// This changes only when the host reports a mouse button through Engine, while Unity
        /// tracks the pointer every frame.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => _touches.Length;
        public static Touch[] touches => (Touch[])_touches.Clone();
        public static Touch GetTouch(int index) => _touches[index];

        // host side (through Engine)
        internal static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown) { if (held.Add(key)) nextDown.Add(key); }
            else if (held.Remove(key)) nextUp.Add(key);
        }
        internal static void SetMouse(int button, bool isDown, Vector3 position) { mousePosition = position; SetKey(KeyCode.Mouse0 + button, isDown); }
        internal static void SetTouches(Touch[] t) => _touches = t == null ? new Touch[0] : (Touch[])t.Clone();
        // edges set between frames are visible during the next frame only
        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(nextDown); nextDown.Clear();
            up.Clear(); up.UnionWith(nextUp); nextUp.Clear();
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear();
            _touches = new Touch[0]; mousePosition = default;
        }
    }
}
