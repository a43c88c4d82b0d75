// Stands for XInputDotNetPure (the XInput gamepad wrapper): GamePad.GetState/SetVibration and the state types, answered from virtual pads the host connects and presses.
using System;
using System.Collections.Generic;

namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    // Released first, so an empty state reads as nothing pressed.
    public enum ButtonState
    {
        /// <summary>
        /// The real XInputDotNetPure declares Pressed first, so integer casts and default values
        /// differ from this stub.
        /// </summary>
        Released,
        Pressed
    }

    public struct GamePadButtons
    {
        private ButtonState _start, _back, _leftStick, _rightStick, _leftShoulder, _rightShoulder, _a, _b, _x, _y;

        internal GamePadButtons(ButtonState start, ButtonState back, ButtonState leftStick, ButtonState rightStick,
            ButtonState leftShoulder, ButtonState rightShoulder, ButtonState a, ButtonState b, ButtonState x, ButtonState y)
        {
            _start = start;
            _back = back;
            _leftStick = leftStick;
            _rightStick = rightStick;
            _leftShoulder = leftShoulder;
            _rightShoulder = rightShoulder;
            _a = a;
            _b = b;
            _x = x;
            _y = y;
        }

        public ButtonState Start { get { return _start; } }
        public ButtonState Back { get { return _back; } }
        public ButtonState LeftStick { get { return _leftStick; } }
        public ButtonState RightStick { get { return _rightStick; } }
        public ButtonState LeftShoulder { get { return _leftShoulder; } }
        public ButtonState RightShoulder { get { return _rightShoulder; } }
        public ButtonState A { get { return _a; } }
        public ButtonState B { get { return _b; } }
        public ButtonState X { get { return _x; } }
        public ButtonState Y { get { return _y; } }
    }

    public struct GamePadDPad
    {
        private ButtonState _up, _down, _left, _right;

        internal GamePadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right)
        {
            _up = up;
            _down = down;
            _left = left;
            _right = right;
        }

        public ButtonState Up { get { return _up; } }
        public ButtonState Down { get { return _down; } }
        public ButtonState Left { get { return _left; } }
        public ButtonState Right { get { return _right; } }
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            private float _x, _y;

            internal StickValue(float x, float y)
            {
                _x = x;
                _y = y;
            }

            public float X { get { return _x; } }
            public float Y { get { return _y; } }
        }

        private StickValue _left, _right;

        internal GamePadThumbSticks(StickValue left, StickValue right)
        {
            _left = left;
            _right = right;
        }

        public StickValue Left { get { return _left; } }
        public StickValue Right { get { return _right; } }
    }

    public struct GamePadTriggers
    {
        private float _left, _right;

        internal GamePadTriggers(float left, float right)
        {
            _left = left;
            _right = right;
        }

        public float Left { get { return _left; } }
        public float Right { get { return _right; } }
    }

    public struct GamePadState
    {
        private bool _isConnected;
        private GamePadButtons _buttons;
        private GamePadDPad _dPad;
        private GamePadThumbSticks _thumbSticks;
        private GamePadTriggers _triggers;

        internal GamePadState(bool isConnected, GamePadButtons buttons, GamePadDPad dPad,
            GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
        {
            _isConnected = isConnected;
            _buttons = buttons;
            _dPad = dPad;
            _thumbSticks = thumbSticks;
            _triggers = triggers;
        }

        public bool IsConnected { get { return _isConnected; } }
        public GamePadButtons Buttons { get { return _buttons; } }
        public GamePadDPad DPad { get { return _dPad; } }
        public GamePadThumbSticks ThumbSticks { get { return _thumbSticks; } }
        public GamePadTriggers Triggers { get { return _triggers; } }
    }

    public static class GamePad
    {
        // One virtual device per slot.
        private class VirtualPad
        {
            public bool Connected;
            public HashSet<string> Pressed = new HashSet<string>();
            public float LeftX, LeftY, RightX, RightY;
            public float LeftTrigger, RightTrigger;
            public float LeftMotor, RightMotor;
        }

        private static readonly VirtualPad[] _pads = new VirtualPad[] { new VirtualPad(), new VirtualPad(), new VirtualPad(), new VirtualPad() };

        #region XInput API
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            if (!pad.Connected)
            {
                return new GamePadState();
            }

            GamePadButtons buttons = new GamePadButtons(Read(pad, "START"), Read(pad, "BACK"), Read(pad, "LSTICK"), Read(pad, "RSTICK"),
                Read(pad, "LB"), Read(pad, "RB"), Read(pad, "A"), Read(pad, "B"), Read(pad, "X"), Read(pad, "Y"));
            GamePadDPad dPad = new GamePadDPad(Read(pad, "DPAD_UP"), Read(pad, "DPAD_DOWN"), Read(pad, "DPAD_LEFT"), Read(pad, "DPAD_RIGHT"));
            // Sticks and triggers come back exactly as set, with no dead zone, whereas the real
            // one-argument GetState applies its default dead zone, so small deflections read as
            // zero there.
            GamePadThumbSticks sticks = new GamePadThumbSticks(new GamePadThumbSticks.StickValue(pad.LeftX, pad.LeftY),
                new GamePadThumbSticks.StickValue(pad.RightX, pad.RightY));
            GamePadTriggers triggers = new GamePadTriggers(pad.LeftTrigger, pad.RightTrigger);
            return new GamePadState(true, buttons, dPad, sticks, triggers);
        }

        // Motor speeds 0..1; a pad that is not connected ignores the request, as XInput does.
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            if (!pad.Connected)
            {
                return;
            }
            pad.LeftMotor = Clamp01(leftMotor);
            pad.RightMotor = Clamp01(rightMotor);
        }
        #endregion

        #region Host side (tests and the example)
        /// <summary>
        /// Connect and the host methods below it have no counterpart in the real GamePad, which
        /// reads hardware through XInput.
        /// </summary>
        public static void Connect(PlayerIndex playerIndex)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            pad.Connected = true;
        }

        // Unplugs the pad: everything it held is let go and its motors stop.
        public static void Disconnect(PlayerIndex playerIndex)
        {
            _pads[(int)playerIndex] = new VirtualPad();
        }

        // Unplugs every pad.
        public static void Reset()
        {
            for (int i = 0; i < _pads.Length; i++)
            {
                _pads[i] = new VirtualPad();
            }
        }

        // Button names: A, B, X, Y, Start, Back, LB (LeftShoulder), RB (RightShoulder), LStick (LeftStick),
        // RStick (RightStick), DPad_Up/Down/Left/Right (or Up/Down/Left/Right), LT, RT (full trigger).
        public static void Press(PlayerIndex playerIndex, string button)
        {
            SetButton(playerIndex, button, true);
        }

        public static void Release(PlayerIndex playerIndex, string button)
        {
            SetButton(playerIndex, button, false);
        }

        // stick: "Left" or "Right"; x and y in -1..1.
        public static void SetStick(PlayerIndex playerIndex, string stick, float x, float y)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            string name = Normalize(stick);
            if (name == "LEFT" || name == "L" || name == "LSTICK" || name == "LEFTSTICK")
            {
                pad.LeftX = Clamp(x);
                pad.LeftY = Clamp(y);
            }
            else if (name == "RIGHT" || name == "R" || name == "RSTICK" || name == "RIGHTSTICK")
            {
                pad.RightX = Clamp(x);
                pad.RightY = Clamp(y);
            }
            else
            {
                throw new ArgumentException("Unknown stick: " + stick);
            }
        }

        // trigger: "LT" (Left) or "RT" (Right); value in 0..1.
        public static void SetTrigger(PlayerIndex playerIndex, string trigger, float value)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            string name = Normalize(trigger);
            if (name == "LT" || name == "LEFT" || name == "LEFTTRIGGER")
            {
                pad.LeftTrigger = Clamp01(value);
            }
            else if (name == "RT" || name == "RIGHT" || name == "RIGHTTRIGGER")
            {
                pad.RightTrigger = Clamp01(value);
            }
            else
            {
                throw new ArgumentException("Unknown trigger: " + trigger);
            }
        }

        // The motor values last set: { left, right }.
        public static float[] GetVibration(PlayerIndex playerIndex)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            return new float[] { pad.LeftMotor, pad.RightMotor };
        }
        #endregion

        #region Private
        private static void SetButton(PlayerIndex playerIndex, string button, bool down)
        {
            VirtualPad pad = _pads[(int)playerIndex];
            string name = CanonicalButton(button);
            if (name == "LT")
            {
                pad.LeftTrigger = down ? 1f : 0f;
            }
            else if (name == "RT")
            {
                pad.RightTrigger = down ? 1f : 0f;
            }
            else if (down)
            {
                pad.Pressed.Add(name);
            }
            else
            {
                pad.Pressed.Remove(name);
            }
        }

        private static ButtonState Read(VirtualPad pad, string name)
        {
            return pad.Pressed.Contains(name) ? ButtonState.Pressed : ButtonState.Released;
        }

        private static string Normalize(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return name.Replace("_", "").Replace(" ", "").ToUpperInvariant();
        }

        private static string CanonicalButton(string button)
        {
            switch (Normalize(button))
            {
                case "A": return "A";
                case "B": return "B";
                case "X": return "X";
                case "Y": return "Y";
                case "START": return "START";
                case "BACK": return "BACK";
                case "LB": case "LEFTSHOULDER": return "LB";
                case "RB": case "RIGHTSHOULDER": return "RB";
                case "LSTICK": case "LS": case "LEFTSTICK": return "LSTICK";
                case "RSTICK": case "RS": case "RIGHTSTICK": return "RSTICK";
                case "DPADUP": case "UP": return "DPAD_UP";
                case "DPADDOWN": case "DOWN": return "DPAD_DOWN";
                case "DPADLEFT": case "LEFT": return "DPAD_LEFT";
                case "DPADRIGHT": case "RIGHT": return "DPAD_RIGHT";
                case "LT": case "LEFTTRIGGER": return "LT";
                case "RT": case "RIGHTTRIGGER": return "RT";
            }
            throw new ArgumentException("Unknown button: " + button);
        }

        private static float Clamp(float value)
        {
            return Math.Max(-1f, Math.Min(1f, value));
        }

        private static float Clamp01(float value)
        {
            return Math.Max(0f, Math.Min(1f, value));
        }
        #endregion
    }
}
