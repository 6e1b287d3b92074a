// Stand-in for the engine's Input and KeyCode (engine not available here): keys and mouse fed by the host (EngineHost); no axes, no touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        internal static Vector3 s_MousePosition;

        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear();
            s_MousePosition = Vector3.zero;
        }

        internal static void Press(KeyCode key)
        {
            if (s_Held.Add(key)) s_Down.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            if (s_Held.Remove(key)) s_Up.Add(key);
        }

        // Presses and releases count for one frame only.
        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
        }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        /// <summary>
        /// Every axis reads 0 in this stub; Unity returns the axis's input and throws for an axis
        /// name it does not know.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>
        /// Always 0 here, whatever the platform, unlike Unity.
        /// </summary>
        public static int touchCount { get { return 0; } }
    }
}
