/*
 * Shows a popup options menu that either hands off to a settings submenu or toggles the gamepad
 * and co-op flags in the saved game config. Each submenu handler exits this screen before adding
 * the next, so the submenu replaces it rather than stacking on it. HandleInput refreshes whether
 * gamepad slot 0 is connected before the base class runs, so the toggle handlers read a current
 * value. Cancelling requests a config save and opens a new main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class MainOptions : MenuScreen
    {
        #region Entries

        /// <summary>
        /// Only forwarded to the NewMenu.Controls screen.
        /// </summary>
        Microsoft.Xna.Framework.Net.NetworkSession networkSession;

        MenuEntry GameMenuEntry;
        MenuEntry SoundMenuEntry;
        MenuEntry VideoMenuEntry;
        MenuEntry ControlsMenuEntry;
        MenuEntry DemosMenuEntry;
        MenuEntry BackMenuEntry;


        /// <summary>
        /// Set from gamepad slot 0 on every input pass; the toggle handlers refuse to enable
        /// gamepad or co-op while it is false.
        /// </summary>
        bool GamepadConnected = false;

        MenuEntry GamePadMenuEntry;
        MenuEntry CoopMenuEntry;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainOptions(ScreenManager ScreenManager, Microsoft.Xna.Framework.Net.NetworkSession networkSession)
            : base("Options")
        {
            this.networkSession = networkSession;
            this.ScreenManager = ScreenManager;
            IsPopup = true;

            // Create our menu entries.
            GameMenuEntry = new MenuEntry(Properties.Resources.GAME);
            SoundMenuEntry = new MenuEntry(Properties.Resources.SOUND);
            VideoMenuEntry = new MenuEntry(Properties.Resources.VIDEO);
            ControlsMenuEntry = new MenuEntry(Properties.Resources.CONTROLS);

            GamePadMenuEntry = new MenuEntry(Properties.Resources.GAMEPAD, Properties.Resources.ON);
            // Text is then set from the stored setting, so the entry opens showing the saved
            // value.
            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad)
                GamePadMenuEntry.Text = Properties.Resources.ON;
            else GamePadMenuEntry.Text = Properties.Resources.OFF;

            CoopMenuEntry = new MenuEntry(Properties.Resources.COOP, Properties.Resources.ON);
            if (ScreenManager.LoadSaveConfig.GameCfg.COOP)
                CoopMenuEntry.Text = Properties.Resources.ON;
            else CoopMenuEntry.Text = Properties.Resources.OFF;
            CoopMenuEntry.Info = Properties.Resources.CoopDescription;

            DemosMenuEntry = new MenuEntry(Properties.Resources.DEMOS);
            BackMenuEntry = new MenuEntry(Properties.Resources.Back);

            // Hook up menu event handlers.
            GameMenuEntry.Selected += GameMenuEntrySelected;
            SoundMenuEntry.Selected += SoundEntrySelected;
            VideoMenuEntry.Selected += VideoMenuEntrySelected;
            ControlsMenuEntry.Selected += ControlsMenuEntryEntrySelected;
            GamePadMenuEntry.Selected +=GamePadMenuEntrySelected;
            CoopMenuEntry.Selected += CoopEntrySelected;
            DemosMenuEntry.Selected += DemosMenuEntryEntrySelected;
            BackMenuEntry.Selected += OnCancel;
            
            MenuEntries.Add(GameMenuEntry);
            MenuEntries.Add(SoundMenuEntry);
            MenuEntries.Add(VideoMenuEntry);
            MenuEntries.Add(ControlsMenuEntry);
            MenuEntries.Add(GamePadMenuEntry);
            MenuEntries.Add(CoopMenuEntry);
            MenuEntries.Add(BackMenuEntry);

            menuoffset = new Vector2(0, 0);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Sound menu entry is selected.
        /// </summary>
        void SoundEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Exiting first lets the Sound submenu take this screen's place; it keeps the same
            // controlling player.
            ExitScreen();
            ScreenManager.AddScreen(new MainOptions_Sound(ScreenManager, null), ControllingPlayer);
            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
        }

        void GameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            ScreenManager.AddScreen(new MainOptions_Game(ScreenManager, null), ControllingPlayer);
            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
        }

        void VideoMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            ScreenManager.AddScreen(new MainOptions_Video(ScreenManager, null), ControllingPlayer);
            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
        }

        void ControlsMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // With gamepad enabled, NewMenu.Controls opens without the menu sound; otherwise
            // MainOptions_Controls opens with it.
            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad)
            {
                ExitScreen();
                ScreenManager.AddScreen(new NewMenu.Controls(null, networkSession, 0, false), ControllingPlayer);
            }
            else
            {
                ExitScreen();
                ScreenManager.AddScreen(new MainOptions_Controls(null, ScreenManager, null), ControllingPlayer);
                ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            }
        }

        /// <summary>
        /// Clearing ControllingPlayer passes null on as the controlling player of any screen this
        /// menu adds later. When not rejected, input.UsingGamepads and the label follow the new
        /// value.
        /// </summary>
        void GamePadMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Hack to make it work properly.
            ControllingPlayer = null;

            // Toggle it.
            ScreenManager.LoadSaveConfig.GameCfg.GamePad = !ScreenManager.LoadSaveConfig.GameCfg.GamePad;
            // Enabling without a connected pad shows a message and puts the flag back to false,
            // leaving the label at OFF. For example, OFF with no pad flips to true, fails this
            // check and returns to false.
            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad && !GamepadConnected)
            {
                MessageBoxScreen screen = new MessageBoxScreen(Properties.Resources.GamepadNotConnected, false);
                ScreenManager.AddScreen(screen, null);
                ScreenManager.LoadSaveConfig.GameCfg.GamePad = false;
            }
            else
            {
                ScreenManager.input.UsingGamepads = ScreenManager.LoadSaveConfig.GameCfg.GamePad;
                if (ScreenManager.LoadSaveConfig.GameCfg.GamePad)
                    GamePadMenuEntry.Text = Properties.Resources.ON;
                else GamePadMenuEntry.Text = Properties.Resources.OFF;
            }
        }

        /// <summary>
        /// Without a pad in slot 0, any press shows the message and leaves COOP false without
        /// touching the label; with one, the flag flips and the label follows it.
        /// </summary>
        void CoopEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.COOP = !ScreenManager.LoadSaveConfig.GameCfg.COOP;
            if (!GamepadConnected)
            {
                MessageBoxScreen screen = new MessageBoxScreen(Properties.Resources.GamepadNotConnected, false);
                ScreenManager.AddScreen(screen, null);
                ScreenManager.LoadSaveConfig.GameCfg.COOP = false;
            }
            else
            {
                if (ScreenManager.LoadSaveConfig.GameCfg.COOP)
                    CoopMenuEntry.Text = Properties.Resources.ON;
                else CoopMenuEntry.Text = Properties.Resources.OFF;
            }
        }

        /// <summary>
        /// Starts a demo by passing a new Engine in GameType.DEMO, created with the name
        /// Interference, to the loading screen along with the player who selected the entry.
        /// </summary>
        void DemosMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, GameType.DEMO, new GameScreen[] {new Engine(
                GameType.DEMO,
                "Interference",1,1,null)});
        }

        /// <summary>
        /// Overrides the base class event so that we exit all the way back
        /// to the main menu, rather than just back to the previous options menu screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The save is requested before leaving, so the toggled gamepad and co-op flags are
            // part of it; the new main menu is added with no controlling player.
            ScreenManager.LoadSaveConfig.RequestSaveConfig();
            ExitScreen();
            ScreenManager.SoundBank.PlayCue("menu fades_01-01");
            ScreenManager.AddScreen(new MainMenuScreen(ScreenManager), null);
        }


        #endregion
        public override void HandleInput(InputState input)
        {
            // Read before base.HandleInput, so any handler the base call raises sees this pass's
            // connection state.
            GamepadConnected = input.CurrentGamePadStates[0].IsConnected;
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
