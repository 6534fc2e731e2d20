/*
 * Shows a popup options screen with music and sound-effect volume entries and a Back entry. The
 * constructor copies the current MediaPlayer volume and the ScreenManager effects volume into
 * local floats. Each selection changes one float, shows it on its entry in whole tenths and
 * applies it at once. Leaving requests a config save and adds a new main options screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
namespace PeldaTix.NewMenu{
    class MainOptions_Sound : MenuScreen
    {
        #region Fields

        NetworkSession networkSession;

        /// <summary>
        /// These are working copies of the two volumes. They start at 0 and the constructor
        /// overwrites them before any entry reads them.
        /// </summary>
        float volume_music = 0;
        float volume_game = 0;

        MenuEntry VolumeMenuEntry;
        MenuEntry GameVolumeMenuEntry;
        MenuEntry BackMenuEntry;

        #endregion

        #region Initialization
        public MainOptions_Sound(ScreenManager ScreenManager, NetworkSession networkSession) : base("Options")
        {
            this.networkSession = networkSession;
            volume_music = MediaPlayer.Volume ;
            volume_game = ScreenManager.soundfxvolume;

            this.ScreenManager = ScreenManager;

            IsPopup = true;

            VolumeMenuEntry = new MenuEntry(Properties.Resources.MUSICVOL, true);
            VolumeMenuEntry.Selected += VolumeEntrySelected;
            // The entry shows truncated tenths, so a music volume of 0.75 is shown as 7.
            VolumeMenuEntry.value = (int)(volume_music * 10);
            MenuEntries.Add(VolumeMenuEntry);

            

            GameVolumeMenuEntry = new MenuEntry(Properties.Resources.EFFECTVOL, true);
            GameVolumeMenuEntry.Selected += GameVolumeEntrySelected;
            GameVolumeMenuEntry.value = (int)(volume_game*10);
            MenuEntries.Add(GameVolumeMenuEntry);


            BackMenuEntry = new MenuEntry(Properties.Resources.Back);
            BackMenuEntry.Selected += OnCancel;
            MenuEntries.Add(BackMenuEntry);

            menuoffset = new Vector2(0, 0);
        }

        #endregion

        #region Handle Input
        void VolumeEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.input.UsingMouse)
            {
                // With the mouse, the click X is measured against an anchor at mouse_position.X
                // plus half the entry width plus 15.
                Vector2 mouseposition = new Vector2(ScreenManager.input.CurrentMouseState.X, ScreenManager.input.CurrentMouseState.Y);

                Vector2 diff = mouseposition - new Vector2(VolumeMenuEntry.mouse_position.X + VolumeMenuEntry.GetWidth() / 2 + 15, VolumeMenuEntry.mouse_position.Y);

                // A click right of the anchor sets the volume directly, with 110 pixels spanning 0
                // to 1. A click 55 pixels right gives 0.5, and anything past 110 pixels is clamped
                // to 1.
                if (diff.X > 0)
                {
                    volume_music = (diff.X / 110);
                    if (volume_music > 1)
                    {
                        volume_music = 1;
                    }
                }
                else
                {
                    // A click at or left of the anchor uses the same step as keyboard or gamepad
                    // input.
                    volume_music = volume_music + (float)(0.1f);
                    if (volume_music > 1.1)
                    {
                        volume_music = 0;
                    }
                }

            }
            else
            {
                // Without the mouse, each selection adds 0.1 and wraps to 0 once the sum exceeds
                // 1.1. From 0.95 the steps give 1.05, then 1.15, which resets to 0.
                volume_music = volume_music + (float)(0.1f);
                if (volume_music > 1.1)
                {
                    volume_music = 0;
                }
            }
            VolumeMenuEntry.value = (int)(volume_music * 10);
            // Music volume goes straight to MediaPlayer and is not written to any ScreenManager
            // field here.
            MediaPlayer.Volume = volume_music;
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }

        void GameVolumeEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.input.UsingMouse)
            {
                Vector2 mouseposition = new Vector2(ScreenManager.input.CurrentMouseState.X, ScreenManager.input.CurrentMouseState.Y);

                // This uses the same mouse mapping as the music entry, measured from this entry's
                // own position and width.
                Vector2 diff = mouseposition - new Vector2(GameVolumeMenuEntry.mouse_position.X + GameVolumeMenuEntry.GetWidth() / 2 + 15, GameVolumeMenuEntry.mouse_position.Y);

                if (diff.X > 0)
                {
                    volume_game = (diff.X / 110);
                    if (volume_game > 1)
                    {
                        volume_game = 1;
                    }
                }
                else
                {
                    volume_game = volume_game + (float)(0.1f);
                    if (volume_game > 1.1)
                    {
                        volume_game = 0;
                    }
                }
            }
            else
            {
                volume_game = volume_game + (float)(0.1f);
                if (volume_game > 1.1)
                {
                    volume_game = 0;
                }
            }
            GameVolumeMenuEntry.value = (int)(volume_game * 10);

            // Unlike music, the effects volume is stored on ScreenManager and then pushed to the
            // sound-effect category.
            ScreenManager.soundfxvolume = volume_game;

            ScreenManager.soundfxCategory.SetVolume(ScreenManager.soundfxvolume);

            
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        #endregion

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The save is requested before this popup exits, and a new MainOptions screen is then
            // created and added.
            ScreenManager.LoadSaveConfig.RequestSaveConfig();
            ExitScreen();
            ScreenManager.SoundBank.PlayCue("menu fades_01-01");

            ScreenManager.AddScreen(new MainOptions(ScreenManager, null), null);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
