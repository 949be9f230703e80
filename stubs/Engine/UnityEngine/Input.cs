// Stand-in for Unity's UnityEngine.Input and KeyCode (a device the host presses; states roll per frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The members and their order differ from Unity's KeyCode, where letters and symbols take
    /// their ASCII values. Casting a character or a stored Unity integer to KeyCode gives a
    /// different key here, though Mouse0 plus a button index still works.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Quote, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon, Equals, LeftBracket, Backslash, RightBracket, BackQuote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete, KeypadEnter,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> device = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> explicitAxes = new Dictionary<string, float>();
        static readonly Dictionary<string, float> smoothed = new Dictionary<string, float>();
        static Vector3 pendingMouse, mouse, mouseDelta;
        static float pendingScroll, scroll;

        // ---- host side ----
        public static void PressKey(KeyCode key) { if (device.Add(key)) pressed.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (device.Remove(key)) released.Add(key); }
        public static void PressMouse(int button) => PressKey(KeyCode.Mouse0 + button);
        public static void ReleaseMouse(int button) => ReleaseKey(KeyCode.Mouse0 + button);
        // A value other than 0 holds the axis there (like a stick) until set again; 0 hands it back to the keys.
        public static void SetAxis(string name, float value) { if (value == 0) explicitAxes.Remove(name); else explicitAxes[name] = value; }
        public static void SetMousePosition(Vector3 position) => pendingMouse = position;
        public static void Scroll(float notches) => pendingScroll += notches;
        public static void ReleaseAll()
        {
            foreach (var k in new List<KeyCode>(device)) ReleaseKey(k);
            explicitAxes.Clear();
        }

        internal static void NextFrame()
        {
            held = new HashSet<KeyCode>(device);
            held.UnionWith(pressed);
            down = new HashSet<KeyCode>(pressed);
            up = new HashSet<KeyCode>(released);
            pressed.Clear(); released.Clear();
            mouseDelta = pendingMouse - mouse;
            mouse = pendingMouse;
            scroll = pendingScroll; pendingScroll = 0;
            float dt = Host.DeltaTime;
            foreach (var name in new[] { "Horizontal", "Vertical" })
            {
                float target = KeyAxis(name), cur = smoothed.TryGetValue(name, out var v) ? v : 0;
                if (target != 0 && Mathf.Sign(target) != Mathf.Sign(cur) && cur != 0) cur = 0;
                smoothed[name] = cur + Mathf.Clamp(target - cur, -3f * dt, 3f * dt);
            }
        }

        static float KeyAxis(string name)
        {
            bool Held(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b);
            if (name == "Horizontal") return (Held(KeyCode.D, KeyCode.RightArrow) ? 1 : 0) - (Held(KeyCode.A, KeyCode.LeftArrow) ? 1 : 0);
            return (Held(KeyCode.W, KeyCode.UpArrow) ? 1 : 0) - (Held(KeyCode.S, KeyCode.DownArrow) ? 1 : 0);
        }

        // ---- game side ----
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// The x component is always 0, so horizontal scrolling, which Unity reports in x, never
        /// shows up here.
        /// </summary>
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);

        public static float GetAxisRaw(string axisName) => Axis(axisName, true);
        public static float GetAxis(string axisName) => Axis(axisName, false);

        static float Axis(string name, bool raw)
        {
            if (explicitAxes.TryGetValue(name, out var v)) return v;
            switch (name)
            {
                case "Horizontal": case "Vertical": return raw ? KeyAxis(name) : smoothed.TryGetValue(name, out var s) ? s : 0;
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return scroll * 0.1f;
                default: throw new ArgumentException("No axis called " + name + ".");
            }
        }
    }
}
