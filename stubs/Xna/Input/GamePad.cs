// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Input): GamePad and GamePadState. No pad is ever
// connected unless a test sets one with GamePad.SetState; vibration does nothing.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        BigButton = 2048,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        LeftThumbstickLeft = 2097152,
        RightTrigger = 4194304,
        LeftTrigger = 8388608,
        RightThumbstickUp = 16777216,
        RightThumbstickDown = 33554432,
        RightThumbstickRight = 67108864,
        RightThumbstickLeft = 134217728,
        LeftThumbstickUp = 268435456,
        LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824
    }

    /// <summary>
    /// Only A and B are exposed here; XNA's GamePadButtons also has properties for X, Y, Back,
    /// Start, BigButton and the shoulder and stick buttons.
    /// </summary>
    public struct GamePadButtons
    {
        private readonly Buttons buttons;

        internal GamePadButtons(Buttons buttons)
        {
            this.buttons = buttons;
        }

        public ButtonState A { get { return Get(Buttons.A); } }
        public ButtonState B { get { return Get(Buttons.B); } }

        private ButtonState Get(Buttons button)
        {
            return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadThumbSticks
    {
        private readonly Vector2 left, right;

        internal GamePadThumbSticks(Vector2 left, Vector2 right)
        {
            this.left = left;
            this.right = right;
        }

        public Vector2 Left { get { return left; } }
        public Vector2 Right { get { return right; } }
    }

    public struct GamePadTriggers
    {
        private readonly float left, right;

        internal GamePadTriggers(float left, float right)
        {
            this.left = left;
            this.right = right;
        }

        public float Left { get { return left; } }
        public float Right { get { return right; } }
    }

    public struct GamePadState
    {
        private const float Threshold = 0.5f;

        private readonly bool isConnected;
        private readonly Input.Buttons buttons;
        private readonly GamePadThumbSticks thumbSticks;
        private readonly GamePadTriggers triggers;

        /// <summary>A connected pad with these sticks, triggers and buttons down.</summary>
        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Input.Buttons[] buttons)
        {
            isConnected = true;
            thumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            triggers = new GamePadTriggers(leftTrigger, rightTrigger);
            this.buttons = 0;
            foreach (Input.Buttons button in buttons)
            {
                this.buttons |= button;
            }
            this.buttons |= StickButtons(leftThumbStick, Input.Buttons.LeftThumbstickLeft, Input.Buttons.LeftThumbstickRight, Input.Buttons.LeftThumbstickUp, Input.Buttons.LeftThumbstickDown);
            this.buttons |= StickButtons(rightThumbStick, Input.Buttons.RightThumbstickLeft, Input.Buttons.RightThumbstickRight, Input.Buttons.RightThumbstickUp, Input.Buttons.RightThumbstickDown);
            if (leftTrigger > Threshold)
            {
                this.buttons |= Input.Buttons.LeftTrigger;
            }
            if (rightTrigger > Threshold)
            {
                this.buttons |= Input.Buttons.RightTrigger;
            }
        }

        public bool IsConnected { get { return isConnected; } }
        public GamePadButtons Buttons { get { return new GamePadButtons(buttons); } }
        public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
        public GamePadTriggers Triggers { get { return triggers; } }

        public bool IsButtonDown(Input.Buttons button)
        {
            return (buttons & button) == button;
        }

        public bool IsButtonUp(Input.Buttons button)
        {
            return (buttons & button) != button;
        }

        private static Input.Buttons StickButtons(Vector2 stick, Input.Buttons left, Input.Buttons right, Input.Buttons up, Input.Buttons down)
        {
            Input.Buttons result = 0;
            if (stick.X < -Threshold)
            {
                result |= left;
            }
            if (stick.X > Threshold)
            {
                result |= right;
            }
            if (stick.Y > Threshold)
            {
                result |= up;
            }
            if (stick.Y < -Threshold)
            {
                result |= down;
            }
            return result;
        }
    }

    public static class GamePad
    {
        private static readonly GamePadState[] states = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return states[(int)playerIndex];
        }

        /// <summary>Test hook: a state made with a constructor is a connected pad; default(GamePadState)
        /// disconnects it.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            states[(int)playerIndex] = state;
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return states[(int)playerIndex].IsConnected;
        }
    }
}
