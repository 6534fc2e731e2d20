// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Input): Mouse and MouseState. The state comes from
// the game window's mouse events (position in back buffer pixels); Mouse.SetState is a test hook.
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public struct MouseState
    {
        private readonly int x, y, scrollWheelValue;
        private readonly ButtonState leftButton, middleButton, rightButton, xButton1, xButton2;

        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
        {
            this.x = x;
            this.y = y;
            scrollWheelValue = scrollWheel;
            this.leftButton = leftButton;
            this.middleButton = middleButton;
            this.rightButton = rightButton;
            this.xButton1 = xButton1;
            this.xButton2 = xButton2;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int ScrollWheelValue { get { return scrollWheelValue; } }
        public ButtonState LeftButton { get { return leftButton; } }
        public ButtonState MiddleButton { get { return middleButton; } }
        public ButtonState RightButton { get { return rightButton; } }
        public ButtonState XButton1 { get { return xButton1; } }
        public ButtonState XButton2 { get { return xButton2; } }
    }

    /// <summary>
    /// XNA's Mouse also has SetPosition and a WindowHandle property; this stub has neither, so the
    /// position moves only through window events or SetState.
    /// </summary>
    public static class Mouse
    {
        private static MouseState current;

        public static MouseState GetState()
        {
            return current;
        }

        /// <summary>Test hook: the mouse state from now on (until the window reports a mouse event).</summary>
        public static void SetState(MouseState state)
        {
            current = state;
        }

        /// <summary>A mouse event from the window: new position, and a button pressed or released.</summary>
        internal static void SetWindowState(int x, int y, MouseButtons button, bool? pressed)
        {
            MouseState s = current;
            current = new MouseState(x, y, s.ScrollWheelValue,
                Change(s.LeftButton, button == MouseButtons.Left, pressed),
                Change(s.MiddleButton, button == MouseButtons.Middle, pressed),
                Change(s.RightButton, button == MouseButtons.Right, pressed),
                Change(s.XButton1, button == MouseButtons.XButton1, pressed),
                Change(s.XButton2, button == MouseButtons.XButton2, pressed));
        }

        internal static void AddWheel(int delta)
        {
            MouseState s = current;
            current = new MouseState(s.X, s.Y, s.ScrollWheelValue + delta, s.LeftButton, s.MiddleButton, s.RightButton, s.XButton1, s.XButton2);
        }

        private static ButtonState Change(ButtonState state, bool thisButton, bool? pressed)
        {
            if (!thisButton || pressed == null)
            {
                return state;
            }
            return pressed.Value ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
