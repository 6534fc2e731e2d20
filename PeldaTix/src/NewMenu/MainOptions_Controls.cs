/*
 * Runs a popup menu screen for rebinding twelve game actions to a keyboard key, a mouse button or
 * a scroll direction. Selecting an action entry turns on capture mode, shows "..." as its text and
 * records the entry in Current. While capture is on, HandleInput takes the first newly pressed
 * input and builds a Keybind from it. SetKey then writes that Keybind into the matching slot of
 * ScreenManager.LoadSaveConfig.GameCfg.Keys, and SetText redraws every label from that config.
 * Reset writes default bindings into all twelve slots. Leaving the screen requests a config save
 * and reopens whichever options screen fits whether an engine was supplied.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework.Input;
using PeldaTix;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using System.Timers;
using SteamManaged;
using Microsoft.Xna.Framework.Audio;
using PeldaTix.Properties;
#endregion

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class MainOptions_Controls : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Held only so it can be passed on to the options screen that OnCancel opens.
        /// </summary>
        Microsoft.Xna.Framework.Net.NetworkSession networkSession;
        MenuEntry BackMenuEntry;
        MenuEntry ResetMenuEntry;

        MenuEntry Fire1MenuEntry;
        MenuEntry Fire2MenuEntry;
        MenuEntry UpMenuEntry;
        MenuEntry DownMenuEntry;
        MenuEntry RightMenuEntry;
        MenuEntry LeftMenuEntry;
        MenuEntry JetpackMenuEntry;
        MenuEntry HookMenuEntry;
        MenuEntry RamMenuEntry;
        MenuEntry FlashlightMenuEntry;
        MenuEntry NextWeapMenuEntry;
        MenuEntry PrevWeapMenuEntry;

        /// <summary>
        /// While true, HandleInput uses all input for capture and never calls the base menu
        /// handling, so the selection cannot move to another entry until a binding is taken.
        /// </summary>
        bool WaitingForInput = false;
        /// <summary>
        /// Holds the keys reported as down in the latest frame; only element 0 is ever examined.
        /// </summary>
        Keys[] NewKey;

        /// <summary>
        /// The entry whose binding is being captured. SetKey matches it by reference against the
        /// action entries to choose the config slot.
        /// </summary>
        MenuEntry Current;
        /// <summary>
        /// Null when the screen is opened without a running game. It decides which screen OnCancel
        /// returns to and whether Draw darkens the background.
        /// </summary>
        Engine engine;
        #endregion

        #region Initialization

        /// <summary>
        /// Tests the mouse flags in a fixed order: middle, left, right, wheel up, wheel down. The
        /// first true flag wins, so a Keybind with several flags set shows only one. With no flag
        /// set it falls back to the Keys enum name, so Keys.LeftShift shows as "LeftShift" and a
        /// Keybind with no flags and Keys.None shows "None".
        /// </summary>
        public string KeyToString(Keybind key) {
            if (key.isMiddleMouse) {
                return "Mouse3";
            } else if (key.isLeftMouse) {
                return "Mouse1";
            } else if (key.isRightMouse) {
                return "Mouse2";
            } else if (key.isWheelup) {
                return "Scroll Up";
            } else if (key.isWheeldown) {
                return "Scroll Down";
            }
            return key.Key.ToString();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainOptions_Controls(Engine engine, ScreenManager ScreenManager, Microsoft.Xna.Framework.Net.NetworkSession networkSession)
            : base("Options") {

            // ScreenManager is assigned here because the entry setup below reads the current
            // bindings through it.
            this.networkSession = networkSession;
            this.ScreenManager = ScreenManager;
            this.engine = engine;
            
            IsPopup = true;


            // Create our menu entries.
            Fire1MenuEntry = new MenuEntry("FIRE1",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1));
            // Each action entry follows the same steps: create it with text from its current
            // binding, attach its own Selected handler, add it to MenuEntries and mark it small.
            // The order of the Add calls is the order of the list.
            Fire1MenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(Fire1MenuEntrySelected);
            MenuEntries.Add(Fire1MenuEntry);
            Fire1MenuEntry.small = true;
            Fire2MenuEntry = new MenuEntry("FIRE2",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2));
            Fire2MenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(Fire2MenuEntrySelected);
            MenuEntries.Add(Fire2MenuEntry);
            Fire2MenuEntry.small = true;
            UpMenuEntry = new MenuEntry("UP",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Up));
            UpMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(UpMenuEntrySelected);
            MenuEntries.Add(UpMenuEntry);
            UpMenuEntry.small = true;
            DownMenuEntry = new MenuEntry("DOWN",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Down));
            DownMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(DownMenuEntrySelected);
            MenuEntries.Add(DownMenuEntry);
            DownMenuEntry.small = true;

            RightMenuEntry = new MenuEntry("RIGHT",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Right));
            RightMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(RightMenuEntrySelected);
            MenuEntries.Add(RightMenuEntry);
            RightMenuEntry.small = true;
            LeftMenuEntry = new MenuEntry("LEFT",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Left));
            LeftMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(LeftMenuEntrySelected);
            MenuEntries.Add(LeftMenuEntry);
            LeftMenuEntry.small = true;
            JetpackMenuEntry = new MenuEntry("JETPACK",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack));
            JetpackMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(JetpackMenuEntrySelected);
            MenuEntries.Add(JetpackMenuEntry);
            JetpackMenuEntry.small = true;

            HookMenuEntry = new MenuEntry("HOOK",
                                     KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook));
            HookMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(HookMenuEntrySelected);
            MenuEntries.Add(HookMenuEntry);
            HookMenuEntry.small = true;
            RamMenuEntry = new MenuEntry("RAM",
                         KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram));
            RamMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(RamMenuEntrySelected);
            // Setting small before Add makes no difference, because the same object is modified
            // either way.
            RamMenuEntry.small = true;
            MenuEntries.Add(RamMenuEntry);
            FlashlightMenuEntry = new MenuEntry("FLASHLIGHT",
                         KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight));
            FlashlightMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(FlashlightMenuEntrySelected);
            MenuEntries.Add(FlashlightMenuEntry);
            FlashlightMenuEntry.small = true;
            NextWeapMenuEntry = new MenuEntry("NEXT WEAP",
                         KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap));
            NextWeapMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(NextWeapMenuEntrySelected);
            MenuEntries.Add(NextWeapMenuEntry);
            NextWeapMenuEntry.small = true;
            PrevWeapMenuEntry = new MenuEntry("PREV WEAP",
                         KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap));
            PrevWeapMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(PrevWeapMenuEntrySelected);
            MenuEntries.Add(PrevWeapMenuEntry);
            PrevWeapMenuEntry.small = true;
            // Spacing is set only on PrevWeap, the last action entry, which comes just before the
            // Reset and Back entries.
            PrevWeapMenuEntry.Spacing = 30;
            // Hook up menu event handlers.

            ResetMenuEntry = new MenuEntry(Resources.Reset);
            ResetMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(ResetMenuEntrySelected);
            MenuEntries.Add(ResetMenuEntry);


            BackMenuEntry = new MenuEntry(Resources.Back);
            // Back subscribes OnCancel instead of a handler of its own, so it follows the same
            // path as cancelling.
            BackMenuEntry.Selected += OnCancel;
            MenuEntries.Add(BackMenuEntry);
            
            // Brings all twelve binding labels in line with the stored config through the same
            // routine that capture and Reset use.
            SetText();
            menuoffset = new Vector2(0, 0);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// This is the one place that turns the stored bindings into label text. It runs after
        /// every change, so it also replaces any "..." placeholder with the binding actually
        /// stored. Every entry is rewritten, not just the one that changed.
        /// </summary>
        private void SetText() {
            Fire1MenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1);
            Fire2MenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2);
            UpMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Up);
            DownMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Down);
            RightMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Right);
            LeftMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Left);
            JetpackMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack);
            HookMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook);
            RamMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram);
            FlashlightMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight);
            NextWeapMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap);
            PrevWeapMenuEntry.Text = KeyToString(ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap);
        }

        /// <summary>
        /// Resets all twelve slots. Each slot gets all five mouse flags and its Key explicitly, so
        /// no flag from an earlier binding survives; for example, a Fire1 previously bound to the
        /// wheel loses isWheelup here. The defaults are left and right mouse for the two fire
        /// actions, W, S, D and A for movement, Space, LeftShift, middle mouse and F for jetpack,
        /// hook, ram and flashlight, and wheel up and down for next and previous weapon. Nothing is
        /// saved here; the save is requested only when the screen is left through OnCancel.
        /// </summary>
        void ResetMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1.isLeftMouse = true;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1.isWheeldown = false;
            // Slots bound to a mouse input get Keys.None, so only the flag identifies the input
            // and KeyToString shows the mouse label.
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1.Key = Keys.None;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2.isRightMouse = true;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2.Key = Keys.None;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Up.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Up.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Up.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Up.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Up.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Up.Key = Keys.W;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Down.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Down.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Down.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Down.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Down.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Down.Key = Keys.S;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Right.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Right.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Right.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Right.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Right.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Right.Key = Keys.D;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Left.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Left.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Left.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Left.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Left.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Left.Key = Keys.A;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack.Key = Keys.Space;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook.Key = Keys.LeftShift;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram.isMiddleMouse = true;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram.Key = Keys.None;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight.Key = Keys.F;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap.isWheelup = true;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap.isWheeldown = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap.Key = Keys.None;

            ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap.isLeftMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap.isRightMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap.isMiddleMouse = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap.isWheelup = false;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap.isWheeldown = true;
            ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap.Key = Keys.None;
            // Refreshes every label so the screen shows the defaults just written.
            SetText();

        }

        /// <summary>
        /// Each action handler does the same three things for its own entry: it turns on capture,
        /// shows "..." and records the entry in Current. Because base input handling stops while
        /// capture is on, no other entry can be selected before this capture ends.
        /// </summary>
        void Fire1MenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            Fire1MenuEntry.Text = "...";
            Current = Fire1MenuEntry;
        }

        void Fire2MenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            Fire2MenuEntry.Text = "...";
            Current = Fire2MenuEntry;
        }

        void UpMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            UpMenuEntry.Text = "...";
            Current = UpMenuEntry;
        }

        void DownMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            DownMenuEntry.Text = "...";
            Current = DownMenuEntry;
        }

        void RightMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            RightMenuEntry.Text = "...";
            Current = RightMenuEntry;
        }

        void LeftMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            LeftMenuEntry.Text = "...";
            Current = LeftMenuEntry;
        }

        void JetpackMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            JetpackMenuEntry.Text = "...";
            Current = JetpackMenuEntry;
        }

        void HookMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            HookMenuEntry.Text = "...";
            Current = HookMenuEntry;
        }

        void RamMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            RamMenuEntry.Text = "...";
            Current = RamMenuEntry;
        }

        void FlashlightMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            FlashlightMenuEntry.Text = "...";
            Current = FlashlightMenuEntry;
        }

        void NextWeapMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            NextWeapMenuEntry.Text = "...";
            Current = NextWeapMenuEntry;
        }

        void PrevWeapMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            WaitingForInput = true;
            PrevWeapMenuEntry.Text = "...";
            Current = PrevWeapMenuEntry;
        }

        /// <summary>
        /// The save is requested first, so both captured bindings and a reset are kept when the
        /// screen is left. The screen then exits and plays a cue. With no engine it returns to
        /// MainOptions; otherwise it opens Options with the engine, keeping the same network
        /// session in both cases.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex) {
            ScreenManager.LoadSaveConfig.RequestSaveConfig();
            ExitScreen();
            ScreenManager.SoundBank.PlayCue("menu fades_01-01");
            if (engine == null) {
                ScreenManager.AddScreen(new MainOptions(ScreenManager, networkSession), null);
            } else {
                ScreenManager.AddScreen(new Options(engine, networkSession), null);
            }
        }
        
        /// <summary>
        /// Replaces the whole Keybind in the slot that matches Current. If Current is null or is
        /// not an action entry, nothing is written. There is no check for duplicates, so two
        /// actions can end up with the same binding.
        /// </summary>
        public void SetKey(Keybind Key) {
            if (Current == Fire1MenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire1 = Key;
            } else if (Current == Fire2MenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Fire2 = Key;
            } else if (Current == UpMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Up = Key;
            } else if (Current == DownMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Down = Key;
            } else if (Current == RightMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Right = Key;
            } else if (Current == LeftMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Left = Key;
            } else if (Current == JetpackMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Jetpack = Key;
            } else if (Current == HookMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Hook = Key;
            } else if (Current == RamMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Ram = Key;
            } else if (Current == FlashlightMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.Flashlight = Key;
            } else if (Current == NextWeapMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.NextWeap = Key;
            } else if (Current == PrevWeapMenuEntry) {
                ScreenManager.LoadSaveConfig.GameCfg.Keys.PrevWeap = Key;
            }
        }

        /// <summary>
        /// While capturing, inputs are checked in a fixed priority: left, right and middle mouse,
        /// then wheel up, wheel down, then keyboard. Only the first match in a frame is bound.
        /// Every check is edge-triggered, needing a state change between the last frame and this
        /// one. If Enter or a left click selected the entry and is still held in the next frame, it
        /// is not bound; only a fresh press counts.
        /// </summary>
        public override void HandleInput(InputState input) {
            if (WaitingForInput) {
                // Whichever key the array lists first is the only candidate. If that key is still
                // held from before, a new press of another key is not seen until the held key is
                // released.
                NewKey = input.CurrentKeyboardState.GetPressedKeys();

                // Every branch below sets all five flags and Key explicitly, so the stored Keybind
                // never carries more than one input.
                Keybind key = new Keybind();
                if (input.CurrentMouseState.LeftButton == ButtonState.Pressed && input.LastMouseState.LeftButton != ButtonState.Pressed) {
                    key.isLeftMouse = true;
                    key.isMiddleMouse = false;
                    key.isRightMouse = false;
                    key.isWheeldown = false;
                    key.isWheelup = false;
                    key.Key = Keys.None;
                    SetKey(key);
                    SetText();
                    WaitingForInput = false;
                    return;
                }
                if (input.CurrentMouseState.RightButton == ButtonState.Pressed && input.LastMouseState.RightButton != ButtonState.Pressed) {
                    key.isLeftMouse = false;
                    key.isMiddleMouse = false;
                    key.isRightMouse = true;
                    key.isWheeldown = false;
                    key.isWheelup = false;
                    key.Key = Keys.None;
                    SetKey(key);
                    SetText();
                    WaitingForInput = false;
                    return;
                }
                if (input.CurrentMouseState.MiddleButton == ButtonState.Pressed && input.LastMouseState.MiddleButton != ButtonState.Pressed) {
                    key.isLeftMouse = false;
                    key.isMiddleMouse = true;
                    key.isRightMouse = false;
                    key.isWheeldown = false;
                    key.isWheelup = false;
                    key.Key = Keys.None;
                    SetKey(key);
                    SetText();
                    WaitingForInput = false;
                    return;
                }
                // ScrollWheelValue is a running total, so the change since the last frame gives
                // the direction. For example, going from 240 to 360 is +120 and binds wheel up;
                // going from 360 to 240 is −120 and binds wheel down.
                if (input.CurrentMouseState.ScrollWheelValue - input.LastMouseState.ScrollWheelValue > 0) {
                    key.isLeftMouse = false;
                    key.isMiddleMouse = false;
                    key.isRightMouse = false;
                    key.isWheeldown = false;
                    key.isWheelup = true;
                    key.Key = Keys.None;
                    SetKey(key);
                    SetText();
                    WaitingForInput = false;
                    return;
                }
                if (input.CurrentMouseState.ScrollWheelValue - input.LastMouseState.ScrollWheelValue < 0) {
                    key.isLeftMouse = false;
                    key.isMiddleMouse = false;
                    key.isRightMouse = false;
                    key.isWheeldown = true;
                    key.isWheelup = false;
                    key.Key = Keys.None;
                    SetKey(key);
                    SetText();
                    WaitingForInput = false;
                    return;
                }
                // The length check avoids indexing an empty array when no key is down. The key
                // must be down now and up in the last frame to count as a new press.
                if (NewKey.Length > 0 && input.CurrentKeyboardState.IsKeyDown(NewKey[0]) && input.LastKeyboardState.IsKeyUp(NewKey[0])) {
                    key.isLeftMouse = false;
                    key.isMiddleMouse = false;
                    key.isRightMouse = false;
                    key.isWheeldown = false;
                    key.isWheelup = false;
                    key.Key = NewKey[0];
                    SetKey(key);
                    SetText();
                    WaitingForInput = false;
                    return;
                }
                // With no new input this frame, capture stays on and the base menu handling is
                // still skipped, so the screen keeps waiting.
                return;
            }
            // Normal menu navigation and selection run only when no capture is pending.
            base.HandleInput(input);
        }
        #endregion 
        
        #region Update and Draw

        /// <summary>
        /// The background is darkened only when an engine is present. At a full TransitionAlpha of
        /// 255 the fade amount is 255 * 2 / 3 = 170.
        /// </summary>
        public override void Draw(GameTime gameTime) {
            if (engine != null) {
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            }
            base.Draw(gameTime);
        }

        #endregion
    }
}
