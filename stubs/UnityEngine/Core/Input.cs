// Stand-in for the engine's input: key and mouse states the host sets through EngineHost, read per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool down)> queued = new List<(KeyCode, bool)>();
        static Vector3 mouse;

        internal static void Queue(KeyCode key, bool down) => queued.Add((key, down));
        internal static void SetMouse(Vector3 pos) => mouse = pos;

        internal static void BeginFrame()
        {
            before.Clear(); before.UnionWith(held);
            foreach (var (k, d) in queued) { if (d) held.Add(k); else held.Remove(k); }
            queued.Clear();
        }
        internal static void Reset() { held.Clear(); before.Clear(); queued.Clear(); mouse = Vector3.zero; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => mouse;

        // The engine's default axes, unsmoothed: arrows or A/D and W/S.
        public static float GetAxis(string axis)
        {
            switch (axis)
            {
                case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
                // Any axis name other than these two gives 0 in this stub, unlike the engine,
                // which throws an ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }
        static float Pair(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;
    }
}
