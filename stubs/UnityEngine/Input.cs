// Stand-in for the Unity engine: Input (keys by KeyCode and by name, axes); the host sets the state for each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock = 301, ScrollLock = 302,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    public static class Input
    {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _previous = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _next = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> _nextAxes = new Dictionary<string, float>();
        private static Dictionary<string, KeyCode> _names;

        internal static void Reset()
        {
            _held.Clear();
            _previous.Clear();
            _next.Clear();
            _axes.Clear();
            _nextAxes.Clear();
        }

        internal static void SetKeys(KeyCode[] keys)
        {
            _next.Clear();
            foreach (KeyCode k in keys) _next.Add(k);
        }

        internal static void SetAxis(string name, float value)
        {
            _nextAxes[name] = value;
        }

        internal static void BeginFrame()
        {
            _previous = _held;
            _held = new HashSet<KeyCode>(_next);
            _axes.Clear();
            foreach (KeyValuePair<string, float> a in _nextAxes) _axes[a.Key] = a.Value;
        }

        // Unity's key names: "a", "1", "up", "left shift", "return", "[1]" ... (read without case here).
        private static KeyCode Parse(string name)
        {
            if (_names == null)
            {
                _names = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                {
                    string n = k.ToString();
                    if (n.StartsWith("Alpha")) n = n.Substring(5);
                    else if (n.StartsWith("Keypad") && n.Length == 7) n = "[" + n.Substring(6) + "]";
                    else if (n.EndsWith("Arrow")) n = n.Substring(0, n.Length - 5);
                    else if (n.StartsWith("Left") || n.StartsWith("Right")) n = n.Replace("Left", "left ").Replace("Right", "right ").Replace("Control", "ctrl");
                    _names[n.ToLowerInvariant()] = k;
                    if (!_names.ContainsKey(k.ToString())) _names[k.ToString()] = k;
                }
            }
            KeyCode key;
            if (!_names.TryGetValue(name, out key)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            return key;
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _held.Contains(key) && !_previous.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !_held.Contains(key) && _previous.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return GetKey(Parse(name));
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(Parse(name));
        }

        public static bool GetKeyUp(string name)
        {
            return GetKeyUp(Parse(name));
        }

        public static bool anyKey
        {
            get { return _held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode k in _held)
                    if (!_previous.Contains(k)) return true;
                return false;
            }
        }

        public static float GetAxis(string axisName)
        {
            float v;
            // An axis the host never set gives 0 in this stub, unlike Unity, which throws an
            // ArgumentException for an axis name not defined in the input settings.
            return _axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            // This gives the same value as GetAxis, while in Unity GetAxis is smoothed by the
            // axis's sensitivity and gravity settings and only GetAxisRaw returns the unsmoothed
            // value.
            return GetAxis(axisName);
        }
    }
}
