/*
 * Two popup settings menus that share the ScreenManager and its LoadSaveConfig.GameCfg. Options
 * edits music and effect volumes, flips the compass, auto weapon switch and gamepad flags in the
 * config, and opens a controls screen. On cancel it records play time, requests a config save and
 * returns to the pause menu. MainOptions_Video keeps a pending fullscreen flag and resolution
 * index. These reach the graphics device only when Apply is chosen, which also reloads
 * size-dependent splash textures and bloom content. Back requests a save and reopens MainOptions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Popup options menu opened over gameplay; changes to the config flags take effect at once but
    /// are only persisted when OnCancel requests a save.
    /// </summary>
    class Options : MenuScreen
    {
        NetworkSession networkSession;
        Engine engine;

        /// <summary>
        /// Working volume in the 0..1 range, seeded from MediaPlayer.Volume and pushed back to it
        /// after each change.
        /// </summary>
        float volume_music;
        float volume_game;
        bool includeinfo;

        MenuEntry VolumeMenuEntry;
        MenuEntry GameVolumeMenuEntry;
        MenuEntry CompassMenuEntry;
        MenuEntry ControlsMenuEntry;
        MenuEntry BackMenuEntry;
        MenuEntry GamePadMenuEntry;
        MenuEntry WeaponSwitchMenuEntry;

        /// <summary>
        /// Refreshed from player one's gamepad on every HandleInput call, so
        /// GamePadMenuEntrySelected sees the state as of the last input frame.
        /// </summary>
        bool GamepadConnected = false;

        public Options(Engine engine, NetworkSession networkSession)
            : base("Options")
        {
            this.networkSession = networkSession;
            this.engine = engine;
            this.volume_music = MediaPlayer.Volume;
            this.volume_game = engine.ScreenManager.soundfxvolume;
            this.includeinfo = !engine.Config.NoStoryPoints;

            this.ScreenManager = engine.ScreenManager;

            IsPopup = true;


            ControlsMenuEntry = new MenuEntry(Properties.Resources.CONTROLS);
            ControlsMenuEntry.Selected += ControlsMenuEntryEntrySelected;
            MenuEntries.Add(ControlsMenuEntry);

            VolumeMenuEntry = new MenuEntry(Properties.Resources.MUSICVOL, true);
            VolumeMenuEntry.Selected += VolumeEntrySelected;
            // Slider position is the volume times ten, truncated: a volume of 0.75 shows as 7.
            VolumeMenuEntry.value = (int)(volume_music * 10);
            MenuEntries.Add(VolumeMenuEntry);

            GameVolumeMenuEntry = new MenuEntry(Properties.Resources.EFFECTVOL, true);
            GameVolumeMenuEntry.Selected += GameVolumeEntrySelected;
            GameVolumeMenuEntry.value = (int)(volume_game * 10);
            MenuEntries.Add(GameVolumeMenuEntry);

               // The config flag is negative (NoAutoWeaponSwitch), so true shows OFF and false
               // shows ON; the text passed to the constructor is overwritten straight away.
               WeaponSwitchMenuEntry = new MenuEntry(Properties.Resources.AUTOSWITCH, Properties.Resources.ON);
           if (this.ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch)
               WeaponSwitchMenuEntry.Text = Properties.Resources.OFF;
           else
               WeaponSwitchMenuEntry.Text = Properties.Resources.ON;
            WeaponSwitchMenuEntry.Selected  += WeaponSwitchMenuEntrySelected;
           MenuEntries.Add( WeaponSwitchMenuEntry);
           WeaponSwitchMenuEntry.Info = Properties.Resources.AutoswitchDescription;


               CompassMenuEntry = new MenuEntry(Properties.Resources.COMPASS, Properties.Resources.ON);
           if (this.ScreenManager.LoadSaveConfig.GameCfg.NoCompass)
               CompassMenuEntry.Text = Properties.Resources.OFF;
           else
               CompassMenuEntry.Text = Properties.Resources.ON;
            CompassMenuEntry.Selected  += CompassMenuEntrySelected;
           MenuEntries.Add( CompassMenuEntry);

             GamePadMenuEntry = new MenuEntry(Properties.Resources.GAMEPAD, Properties.Resources.ON);
             // Unlike the compass and weapon switch flags, GamePad is positive: true shows ON.
             if (this.ScreenManager.LoadSaveConfig.GameCfg.GamePad)
                 GamePadMenuEntry.Text = Properties.Resources.ON;
             else
                 GamePadMenuEntry.Text = Properties.Resources.OFF;
             GamePadMenuEntry.Selected += GamePadMenuEntrySelected;


            BackMenuEntry = new MenuEntry(Properties.Resources.Back);
            BackMenuEntry.Selected += OnCancel;
            MenuEntries.Add(BackMenuEntry);
        }




        /// <summary>
        /// With the mouse, the volume comes from the cursor's X distance from a point 15 pixels
        /// right of the entry's centre, divided by 110. For example, 55 pixels gives 0.5, and
        /// anything past 110 clamps to 1. A click at or left of that point, or any non-mouse
        /// select, steps up by 0.1 instead and wraps to 0 once the total passes 1.1.
        /// </summary>
        void VolumeEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            
            if (ScreenManager.input.UsingMouse)
            {

                Vector2 newVolume = new Vector2(ScreenManager.input.CurrentMouseState.X, ScreenManager.input.CurrentMouseState.Y) - new Vector2(VolumeMenuEntry.mouse_position.X + VolumeMenuEntry.GetWidth() / 2 + 15, VolumeMenuEntry.mouse_position.Y);

                if (newVolume.X > 0)
                {
                    volume_music = newVolume.X / 110;

                    if (volume_music > 1)
                        volume_music = 1;
                }
                else
                {
                    volume_music += 0.1f;

                    if (volume_music > 1.1)
                        volume_music = 0;
                }

            }
            else
            {
                volume_music += 0.1f;

                if (volume_music > 1.1)
                    volume_music = 0;
            }

            
            // Refresh the slider, apply the new level to the media player, then play a tick so the
            // user hears the change.
            VolumeMenuEntry.value = (int)(volume_music * 10);

            MediaPlayer.Volume = volume_music;

            ScreenManager.SoundBank.PlayCue("menu ticks_02");

        }

        /// <summary>
        /// Same mouse and step logic as VolumeEntrySelected, but the result is stored in
        /// ScreenManager.soundfxvolume and applied to the sound effect category.
        /// </summary>
        void GameVolumeEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.input.UsingMouse)
            {
                Vector2 newVolume = new Vector2(ScreenManager.input.CurrentMouseState.X, ScreenManager.input.CurrentMouseState.Y) - new Vector2(GameVolumeMenuEntry.mouse_position.X + GameVolumeMenuEntry.GetWidth() / 2 + 15, GameVolumeMenuEntry.mouse_position.Y);

                if (newVolume.X > 0)
                {
                    volume_game = newVolume.X / 110;

                    if (volume_game > 1)
                        volume_game = 1;
                }
                else
                {
                    volume_game += 0.1f;

                    if (volume_game > 1.1)
                        volume_game = 0;
                }
            }
            else
            {
                volume_game += 0.1f;

                if (volume_game > 1.1)
                    volume_game = 0;
            }

          

            GameVolumeMenuEntry.value = (int)(volume_game * 10);

            ScreenManager.soundfxvolume = volume_game;

            ScreenManager.soundfxCategory.SetVolume(ScreenManager.soundfxvolume);

            ScreenManager.SoundBank.PlayCue("menu ticks_02");

        }


        /// <summary>
        /// Flips the stored flag first and then derives the label from it, so the label always
        /// matches the config value.
        /// </summary>
        void CompassMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.NoCompass = !ScreenManager.LoadSaveConfig.GameCfg.NoCompass;
            if (ScreenManager.LoadSaveConfig.GameCfg.NoCompass)
                CompassMenuEntry.Text = Properties.Resources.OFF;
            else
                CompassMenuEntry.Text = Properties.Resources.ON;
        }
        void WeaponSwitchMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch = !ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch;
           if (ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch)
               WeaponSwitchMenuEntry.Text = Properties.Resources.OFF;
            else
                WeaponSwitchMenuEntry.Text = Properties.Resources.ON;
        }
        /// <summary>
        /// Which controls screen opens depends on the saved GamePad flag rather than on live input.
        /// This screen exits first so that only the new screen stays on the stack.
        /// </summary>
        void ControlsMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad)
            {

                ExitScreen();

                ScreenManager.AddScreen(new NewMenu.Controls(engine, networkSession, 0, true), ControllingPlayer);
            }
            else
            {
                ExitScreen();

                ScreenManager.AddScreen(new MainOptions_Controls(engine, ScreenManager, null), ControllingPlayer);

                ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            }

        }



        /// <summary>
        /// Clears ControllingPlayer so any player can drive the menu after switching input mode.
        /// Turning the gamepad on while no pad was connected shows a message box and reverts the
        /// flag. In that case the input mode and label are left unchanged.
        /// </summary>
        void GamePadMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ControllingPlayer = null;
 
            ScreenManager.LoadSaveConfig.GameCfg.GamePad = !ScreenManager.LoadSaveConfig.GameCfg.GamePad;
            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad && !GamepadConnected)
            {
                MessageBoxScreen message_box = new MessageBoxScreen("Gamepad not connected - connect a Xbox controller", false);
                ScreenManager.AddScreen(message_box, null);
       
                ScreenManager.LoadSaveConfig.GameCfg.GamePad = false;
                return;
            }


            ScreenManager.input.UsingGamepads = ScreenManager.LoadSaveConfig.GameCfg.GamePad;
            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad)
                GamePadMenuEntry.Text = Properties.Resources.ON;
            else
                GamePadMenuEntry.Text = Properties.Resources.OFF;
        }

        /// <summary>
        /// In the MAIN game type the play statistics are counted. Otherwise the total game hours
        /// are copied into Gamecode.countedHours. Either way a config save is requested, so toggles
        /// and volumes set here are persisted before returning to the pause menu.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (engine.gametype == GameType.MAIN)
            {
                engine.Gamecode.CountPlayStats();
            }
            else
            {
                Gamecode.countedHours = engine.gameTime.TotalGameTime.TotalHours;
            }

            ScreenManager.LoadSaveConfig.RequestSaveConfig();
                                   
            ExitScreen();


            ScreenManager.AddScreen(new PauseMenuScreen(engine, null, false, false), playerIndex);
        }


        public override void HandleInput(InputState input)
        {
            // Index 0 is player one; only that controller is checked.
            GamepadConnected = input.CurrentGamePadStates[0].IsConnected;

            base.HandleInput(input);



        }


        public override void Draw(GameTime gameTime)
        {
            // Fading to two thirds of the transition alpha dims the screens behind this popup
            // without hiding them.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }


    }

    /// <summary>
    /// Video settings popup. Its fullscreen and resolution choices stay local until Apply pushes
    /// them to the graphics device.
    /// </summary>
    class MainOptions_Video : MenuScreen
    {
        NetworkSession networkSession;

        MenuEntry FullscreenMenuEntry;
        MenuEntry ResolutionMenuEntry;
        MenuEntry ApplyMenuEntry;
        MenuEntry BackMenuEntry;

        /// <summary>
        /// Pending choices. Resolution is an index from 0 to 4 that SwitchResolution turns into
        /// Width and Height.
        /// </summary>
        bool Fullscreen = false;
        int Resolution;
        int Height;
        int Width;

        /// <summary>
        /// Set during Apply so that Draw is skipped while the device and content are being rebuilt.
        /// </summary>
        bool nodraw = false;

        public MainOptions_Video(ScreenManager ScreenManager, NetworkSession networkSession)
            : base("Options")
        {
            this.networkSession = networkSession;
            this.ScreenManager = ScreenManager;

            IsPopup = true;

            Fullscreen = ScreenManager.LoadSaveConfig.GameCfg.Fullscreen;
            // The entry is labelled WINDOWED, so its text is the inverse of Fullscreen: fullscreen
            // shows OFF.
            FullscreenMenuEntry = new MenuEntry("WINDOWED", Properties.Resources.ON);
            if (Fullscreen)
                FullscreenMenuEntry.Text = Properties.Resources.OFF;
            else
                FullscreenMenuEntry.Text = Properties.Resources.ON;
            FullscreenMenuEntry.Selected  += FullscreenMenuEntrySelected;
            MenuEntries.Add( FullscreenMenuEntry);

            // The stored index must be mapped to Width and Height before the resolution label is
            // built from them.
            Resolution = ScreenManager.LoadSaveConfig.GameCfg.ResolutionSwitch;
            SwitchResolution();
            ResolutionMenuEntry = new MenuEntry(Properties.Resources.RESOLUTION, Width.ToString() + "x" + Height.ToString());
            ResolutionMenuEntry.Selected  += ResolutionEntrySelected;
            MenuEntries.Add( ResolutionMenuEntry);
            ResolutionMenuEntry.TextOffset = -5;
            ResolutionMenuEntry.Info = Properties.Resources.ResolutionDescription;


            ApplyMenuEntry = new MenuEntry(Properties.Resources.APPLY);
            ApplyMenuEntry.Selected += ApplyMenuEntrySelected;
            MenuEntries.Add(ApplyMenuEntry);


            BackMenuEntry = new MenuEntry(Properties.Resources.Back);
            BackMenuEntry.Selected  += OnCancel;
            MenuEntries.Add(BackMenuEntry);

            this.menuoffset = new Vector2(0, 0);

        }

        /// <summary>
        /// Maps the index to a size. Values above 4 wrap to 0, so stepping from 4 gives 5, then 0,
        /// which is 1920x1080. Any other index outside 0..4 also yields 1920x1080 but leaves
        /// Resolution unchanged.
        /// </summary>
        void SwitchResolution()
        {

            if (Resolution > 4)
                Resolution = 0;

            if (Resolution == 0)
            {
                Width = 1920;
                Height = 1080;
            }
            else if (Resolution == 1)
            {
                Width = 1280;
                Height = 720;
            }
            else if (Resolution == 2)
            {
                Width = 1280;
                Height = 1024;
            }
            else if (Resolution == 3)
            {
                Width = 1440;
                Height = 900;
            }
            else if (Resolution == 4)
            {
                Width = 1680;
                Height = 1050;
            }
            else
            {
                Width = 1920;
                Height = 1080;
            }
        }
        /// <summary>
        /// Cycles to the next resolution and updates the label only; nothing is applied until Apply
        /// is chosen.
        /// </summary>
        void ResolutionEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Resolution++;
            SwitchResolution();
            ResolutionMenuEntry.Text = Width.ToString() + "x" + Height.ToString();
        }


        void FullscreenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Fullscreen = !Fullscreen;
            if (Fullscreen)
                FullscreenMenuEntry.Text = Properties.Resources.OFF;
            else
                FullscreenMenuEntry.Text = Properties.Resources.ON;
        }


        /// <summary>
        /// Stores the index, sets the preferred back buffer and picks splash art by width. Widths
        /// above 1500 load the high versions, so 1680 and 1920 use them while 1440 and 1280 do not.
        /// Fullscreen is toggled only when the pending flag differs from the saved one, because
        /// ToggleFullScreen flips the current state rather than setting it. The flag is saved first
        /// so the two stay in step.
        /// </summary>
        void ApplyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            nodraw = true;


            ScreenManager.LoadSaveConfig.GameCfg.ResolutionSwitch = Resolution;

            ScreenManager.graphics.PreferredBackBufferHeight = Height;
            ScreenManager.graphics.PreferredBackBufferWidth = Width;

            if (Width > 1500 )
            {
                ScreenManager.splash_back = ScreenManager.ContentManager.Load<Texture2D>("Menu/spash-background-high");
                ScreenManager.splash_mid = ScreenManager.ContentManager.Load<Texture2D>("Menu/spash-midground-high");
            }
            else
            {
                ScreenManager.splash_back = ScreenManager.ContentManager.Load<Texture2D>("Menu/spash-background");
                ScreenManager.splash_mid = ScreenManager.ContentManager.Load<Texture2D>("Menu/spash-midground");
            }

            ScreenManager.graphics.ApplyChanges();


            if (Fullscreen != ScreenManager.LoadSaveConfig.GameCfg.Fullscreen)
            {
                ScreenManager.LoadSaveConfig.GameCfg.Fullscreen = Fullscreen;
                ScreenManager.graphics.ToggleFullScreen();
            }

            // After the device change, this screen's content and the bloom content are reloaded
            // before drawing resumes.
            LoadContent();

            ScreenManager.Bloom.ReloadContent();
           
            nodraw = false;

           
        }




        /// <summary>
        /// Requests a config save. A resolution or fullscreen choice that was never applied was
        /// never written to the config, so it is dropped here.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {

            ScreenManager.LoadSaveConfig.RequestSaveConfig();

            ExitScreen();

            ScreenManager.SoundBank.PlayCue("menu fades_01-01");
            ScreenManager.AddScreen(new MainOptions(ScreenManager, null), null);
        }


        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
        }
        /// <summary>
        /// Draws nothing while nodraw is set by Apply.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            if (nodraw == false)
                base.Draw(gameTime);
        }


    }
}
