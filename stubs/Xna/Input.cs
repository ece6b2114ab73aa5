// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. The keyboard is the console; every game pad is connected and idle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None = 0, Tab = 9, Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40, Delete = 46,
        A = 65, D = 68, L = 76, N = 78, S = 83, W = 87,
        LeftShift = 160, RightShift, LeftControl, RightControl, LeftAlt,
        OemPlus = 187, OemMinus = 189
    }

    public enum ButtonState { Released, Pressed }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16,
        LeftShoulder = 256, RightShoulder = 512,
        A = 4096, B = 8192, X = 16384, Y = 32768, RightTrigger = 4194304, LeftTrigger = 8388608
    }

    public struct KeyboardState
    {
        private readonly Keys[] keys;
        public KeyboardState(params Keys[] keys) { this.keys = keys == null ? null : keys.Distinct().ToArray(); }
        public bool IsKeyDown(Keys key) { return keys != null && Array.IndexOf(keys, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    /// <summary>
    /// The keys typed on the console, each held for exactly one frame (the game loop polls once per
    /// frame). Nothing is pressed when input is redirected or there is no console.
    /// </summary>
    public static class Keyboard
    {
        private static KeyboardState state;
        private static bool fixedByTest;

        public static KeyboardState GetState() { return state; }

        /// <summary>Test hook: GetState returns this state until set again; the console is no longer read.</summary>
        public static void SetState(KeyboardState keyboardState) { state = keyboardState; fixedByTest = true; }

        internal static void Poll()
        {
            if (fixedByTest) return;
            var keys = new List<Keys>();
            try
            {
                while (!Console.IsInputRedirected && Console.KeyAvailable)
                    Map(Console.ReadKey(true), keys);
            }
            catch (Exception) { keys.Clear(); }
            // Every key typed since the last poll shows as down in this one frame, and a key typed
            // twice still counts once because KeyboardState drops duplicates; XNA reports the keys
            // physically held at the moment of the call.
            state = new KeyboardState(keys.ToArray());
        }

        private static void Map(ConsoleKeyInfo info, List<Keys> keys)
        {
            ConsoleKey k = info.Key;
            char c = info.KeyChar;
            Keys key = Keys.None;
            if (k >= ConsoleKey.A && k <= ConsoleKey.Z) key = (Keys)k;
            else if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z') key = (Keys)char.ToUpperInvariant(c);
            else if (c == '-') key = Keys.OemMinus;
            else if (c == '+' || c == '=') key = Keys.OemPlus;
            else switch (k)
            {
                case ConsoleKey.LeftArrow: key = Keys.Left; break;
                case ConsoleKey.RightArrow: key = Keys.Right; break;
                case ConsoleKey.UpArrow: key = Keys.Up; break;
                case ConsoleKey.DownArrow: key = Keys.Down; break;
                case ConsoleKey.Enter: key = Keys.Enter; break;
                case ConsoleKey.Escape: key = Keys.Escape; break;
                case ConsoleKey.Tab: key = Keys.Tab; break;
                case ConsoleKey.Spacebar: key = Keys.Space; break;
                case ConsoleKey.Delete: key = Keys.Delete; break;
            }
            if (key == Keys.None) return;
            keys.Add(key);
            // An uppercase letter also reports LeftShift when the console gives no Shift modifier,
            // as with Caps Lock, and only the left-hand modifier keys are ever reported.
            if ((info.Modifiers & ConsoleModifiers.Shift) != 0 || c >= 'A' && c <= 'Z') keys.Add(Keys.LeftShift);
            if ((info.Modifiers & ConsoleModifiers.Alt) != 0) keys.Add(Keys.LeftAlt);
            if ((info.Modifiers & ConsoleModifiers.Control) != 0) keys.Add(Keys.LeftControl);
        }
    }

    public struct GamePadButtons
    {
        private readonly Buttons buttons;
        internal GamePadButtons(Buttons buttons) { this.buttons = buttons; }
        public ButtonState Start { get { return (buttons & Buttons.Start) != 0 ? ButtonState.Pressed : ButtonState.Released; } }
    }

    public struct GamePadDPad
    {
        private readonly Buttons buttons;
        internal GamePadDPad(Buttons buttons) { this.buttons = buttons; }
        private ButtonState Get(Buttons b) { return (buttons & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState Up { get { return Get(Buttons.DPadUp); } }
        public ButtonState Down { get { return Get(Buttons.DPadDown); } }
        public ButtonState Left { get { return Get(Buttons.DPadLeft); } }
        public ButtonState Right { get { return Get(Buttons.DPadRight); } }
    }

    public struct GamePadThumbSticks
    {
        internal GamePadThumbSticks(Vector2 left, Vector2 right) { Left = left; Right = right; }
        public Vector2 Left { get; }
        public Vector2 Right { get; }
    }

    public struct GamePadState
    {
        private readonly Buttons buttons;

        /// <summary>A connected pad; a trigger pulled past half way also counts as its button.</summary>
        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger,
            params Buttons[] buttons)
        {
            this.buttons = (buttons ?? new Input.Buttons[0]).Aggregate((Input.Buttons)0, (all, b) => all | b);
            // Only whether each trigger passes half way is kept; the analog trigger values are
            // dropped, unlike XNA's GamePadState, which exposes them through Triggers.
            if (leftTrigger > 0.5f) this.buttons |= Input.Buttons.LeftTrigger;
            if (rightTrigger > 0.5f) this.buttons |= Input.Buttons.RightTrigger;
            ThumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            IsConnected = true;
        }

        public bool IsConnected { get; }
        public GamePadButtons Buttons { get { return new GamePadButtons(buttons); } }
        public GamePadDPad DPad { get { return new GamePadDPad(buttons); } }
        public GamePadThumbSticks ThumbSticks { get; }
        public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        private static readonly GamePadState[] states = new GamePadState[4];
        private static readonly bool[] setByTest = new bool[4];

        /// <summary>Connected and idle unless a test set a state for this player.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return setByTest[(int)playerIndex] ? states[(int)playerIndex] : new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0);
        }

        /// <summary>Test hook: GetState(playerIndex) returns this state until set again.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            states[(int)playerIndex] = state;
            setByTest[(int)playerIndex] = true;
        }

        /// <summary>
        /// Ignores every argument and reports success without driving any motor; in XNA this call
        /// sets the controller's vibration motors and returns false when it cannot.
        /// </summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { return true; }
    }
}
