/*
 * Keeps current and previous snapshots of the keyboard, the mouse and four gamepads, so that
 * queries can detect a press that is new this frame. Update must run once per frame, before any
 * query, because it shifts each current snapshot into its previous slot before reading new state.
 * The UsingMouse flag turns on when the mouse moves and off when a new key or button press is
 * seen, and menu selection accepts a left click only while it is on. The menu helpers combine
 * keyboard keys and gamepad edges into single actions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.NewMenu
{
    public class InputState
    {
        public const int MaxInputs = 4;

        /// <summary>
        /// These arrays are indexed by casting PlayerIndex to int, so their slots 0 to 3 match
        /// players One to Four.
        /// </summary>
        public readonly GamePadState[] CurrentGamePadStates;
        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        public KeyboardState LastKeyboardState;
        public KeyboardState CurrentKeyboardState;

        /// <summary>
        /// These single fields track only PlayerIndex.One, in parallel with slot 0 of the arrays.
        /// </summary>
        public GamePadState LastGamePadState;
        public GamePadState CurrentGamePadState;

        public MouseState LastMouseState;
        public MouseState CurrentMouseState;

        public bool UsingMouse;
        /// <summary>
        /// While this flag is false, every gamepad query in IsNewButtonPress returns false; this
        /// class reads the flag but never sets it.
        /// </summary>
        public bool UsingGamepads;

        /// <summary>
        /// Once a slot becomes true it stays true, because nothing in this class sets it back to
        /// false.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        public InputState()
        {
            CurrentGamePadStates = new GamePadState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
            GamePadWasConnected = new bool[MaxInputs];
        }
        public void Update()
        {
            // The shift must come first; reading new state into the current fields before this
            // would make current equal previous and hide every edge.
            LastKeyboardState = CurrentKeyboardState;
            LastGamePadState = CurrentGamePadState;
            LastMouseState = CurrentMouseState;
            
            CurrentKeyboardState = Keyboard.GetState();
            CurrentMouseState = Mouse.GetState();
            // Only movement turns UsingMouse on; a click without movement leaves the flag as it
            // was.
            if (CurrentMouseState.X != LastMouseState.X || CurrentMouseState.Y != LastMouseState.Y)
            {
                UsingMouse = true;
            }
            CurrentGamePadState = GamePad.GetState(PlayerIndex.One);
            for (int i = 0; i < 4; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
                
            }
        }

        /// <summary>
        /// The mouse flags are checked before Key, so a bind with a mouse flag set never reads the
        /// keyboard.
        /// </summary>
        public bool IsDown(Keybind key)
        {
            if(key.isLeftMouse)
            {
                return CurrentMouseState.LeftButton == ButtonState.Pressed;
            }
            else if(key.isRightMouse)
            {
                return CurrentMouseState.RightButton == ButtonState.Pressed;
            }
            else if(key.isMiddleMouse)
            {
                return CurrentMouseState.MiddleButton == ButtonState.Pressed;
            }
            else if(key.isWheelup)
            {
                // A wheel bind reports the change since the last Update, so it is true for one
                // frame per scroll: a value going from 120 to 240 gives +120, which counts as
                // wheel up.
                return (CurrentMouseState.ScrollWheelValue - LastMouseState.ScrollWheelValue) > 0;
            }
            else if (key.isWheeldown)
            {
                return (CurrentMouseState.ScrollWheelValue - LastMouseState.ScrollWheelValue) < 0;
            }
            else
            {
                return CurrentKeyboardState.IsKeyDown(key.Key);
            }
        }
        /// <summary>
        /// This method has no wheel branches, so a wheel bind falls through to the keyboard check
        /// of key.Key.
        /// </summary>
        public bool IsDownOld(Keybind key)
        {
            if (key.isLeftMouse)
            {
                return LastMouseState.LeftButton == ButtonState.Pressed;
            }
            else if (key.isRightMouse)
            {
                return LastMouseState.RightButton == ButtonState.Pressed;
            }
            else if (key.isMiddleMouse)
            {
                return LastMouseState.MiddleButton == ButtonState.Pressed;
            }
            return LastKeyboardState.IsKeyDown(key.Key);
        }
        /// <summary>
        /// A key counts only on the frame it goes from up to down; such a press also clears
        /// UsingMouse as a side effect.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            bool pressed = false;
            if ((CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key)))
            {
                pressed = true;
                UsingMouse = false;
            }
            return pressed;
        }

        /// <summary>
        /// When controllingPlayer is null, players One to Four are tried in turn; playerIndex holds
        /// the first player that matched, or Four if none did.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                if(UsingGamepads == false)
                {
                    return false;
                }
                // A left-stick direction counts as a press when X crosses 0.5 in that direction
                // between snapshots: a previous value of -0.3 and a current value of -0.7 gives
                // true, while holding at -0.7 gives false.
                if(button == Buttons.LeftThumbstickLeft)
                {
                    if(CurrentGamePadStates[i].ThumbSticks.Left.X < -0.5f)
                    {
                        if(LastGamePadStates[i].ThumbSticks.Left.X > -0.5f)
                        {
                            UsingMouse = false;
                            return true;
                        }
                    }
                    return false;
                }
                else if (button == Buttons.LeftThumbstickRight)
                {
                    if (CurrentGamePadStates[i].ThumbSticks.Left.X > .5f)
                    {
                        if (LastGamePadStates[i].ThumbSticks.Left.X < .5f)
                        {
                            UsingMouse = false;
                            return true;
                        }
                    }
                    return false;
                }
                // Any other button, the stick's up and down included, goes through GamePadState's
                // own button test on the same up-to-down edge.
                if (CurrentGamePadStates[i].IsButtonDown(button) &&
                    LastGamePadStates[i].IsButtonUp(button))
                {
                    UsingMouse = false;
                }
                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }
            else
            {
                // The || short-circuits, so checking stops at the first player with a new press,
                // and playerIndex keeps that player's value.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The left-click term is tested only after the keyboard checks, so a Space or Enter
            // press returns true before the click is considered.
            return (IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex)
                || IsNewKeyPress(Keys.Space)
                || IsNewKeyPress(Keys.Enter)
                || (UsingMouse && CurrentMouseState.LeftButton == ButtonState.Pressed && LastMouseState.LeftButton != ButtonState.Pressed)
                || IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
        }
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Escape also pauses the game in IsPauseGame, so one press can meet both checks in the
            // same frame.
            return (IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex)
                || IsNewKeyPress(Keys.Escape)
                || IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex));
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            // The menu direction checks throw away which player pressed, and each accepts both the
            // arrow keys and WASD.
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Up) || IsNewKeyPress(Keys.W)
                || IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex)
                || IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Down) || IsNewKeyPress(Keys.S)
                || IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex)
                || IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Right) || IsNewKeyPress(Keys.D)
                || IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex)
                || IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex));
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Left) || IsNewKeyPress(Keys.A)
                || IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex)
                || IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex));
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            // Start and Back are also read by IsMenuSelect and IsMenuCancel, so callers choose
            // which meaning applies.
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Escape) ||
                    IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex)
                    || IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex));
        }
    }
}
