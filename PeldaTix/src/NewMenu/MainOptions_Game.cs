/*
 * Builds the game-settings popup of the options menu and keeps each entry's label in step with the
 * GameCfg values. The constructor reads the config to set the initial labels. Each Selected
 * handler flips or cycles its config value and relabels its entry, and SetLanguageText also
 * switches the resource culture. Changes apply to the in-memory config at once; this screen
 * requests a save only in OnCancel, which then returns to MainOptions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;


namespace PeldaTix.NewMenu
{
    class MainOptions_Game : MenuScreen
    {
        NetworkSession networkSession;
        MenuEntry LanguageMenuEntry;
        MenuEntry CreditsMenuEntry;
        MenuEntry OpenupMenuEntry;
        MenuEntry WeaponSwitchMenuEntry;
        MenuEntry WatchIntroMenuEntry;
        MenuEntry BackMenuEntry;

        MenuEntry CompassMenuEntry;

        /// <summary>
        /// Maps LanguageSwitch 0 to 4 onto a label and culture, and any other value falls back to
        /// English. Setting Properties.Resources.Culture affects later resource lookups only, so
        /// entries already built keep the text they were given.
        /// </summary>
        public void SetLanguageText()
        {
            if (ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 0)
            {
                LanguageMenuEntry.Text = "English";
                Properties.Resources.Culture = new System.Globalization.CultureInfo("en");
            }
            else if (ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 1)
            {
                LanguageMenuEntry.Text = "Deutsch";
                Properties.Resources.Culture = new System.Globalization.CultureInfo("de");
            }
            else if (ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 2)
            {
                LanguageMenuEntry.Text = "Francis";
                Properties.Resources.Culture = new System.Globalization.CultureInfo("fr");
            }
            else if (ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 3)
            {
                LanguageMenuEntry.Text = "Italiano";
                Properties.Resources.Culture = new System.Globalization.CultureInfo("it");
            }
            else if (ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 4)
            {
                LanguageMenuEntry.Text = "Espanol";
                Properties.Resources.Culture = new System.Globalization.CultureInfo("es");
            }
            else
            {
                LanguageMenuEntry.Text = "English";
                Properties.Resources.Culture = new System.Globalization.CultureInfo("en");
            }
        }

        public MainOptions_Game(ScreenManager ScreenManager, NetworkSession networkSession)
            : base("Options")
        {
            this.networkSession = networkSession;
            this.ScreenManager = ScreenManager;
            
                // A popup, so screens beneath it are not hidden while it is open.
                this.IsPopup = true;

            {

                CreditsMenuEntry = new MenuEntry(Properties.Resources.CREDITS);
                CreditsMenuEntry.Selected += CreditsMenuEntryEntrySelected;
                this.MenuEntries.Add(CreditsMenuEntry);



                // Create our menu entries.
                LanguageMenuEntry = new MenuEntry(Properties.Resources.LANGUAGE, "ENGLISH");
                LanguageMenuEntry.Selected += LanguageMenuEntryEntrySelected;
                this.MenuEntries.Add(LanguageMenuEntry);

                // Must run after LanguageMenuEntry exists, because it writes that entry's Text.
                SetLanguageText();

            }

            WeaponSwitchMenuEntry = new MenuEntry( Properties.Resources.AUTOSWITCH,  Properties.Resources.ON);

            // The flag is negative: NoAutoWeaponSwitch true shows OFF.
            if (ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch)
            {
                WeaponSwitchMenuEntry.Text =  Properties.Resources.OFF;
            }
            else
            {
                WeaponSwitchMenuEntry.Text =  Properties.Resources.ON;
            }

            WeaponSwitchMenuEntry.Selected += WeaponSwitchMenuEntrySelected;

            this.MenuEntries.Add(WeaponSwitchMenuEntry);

            WeaponSwitchMenuEntry.Info = Properties.Resources.AutoswitchDescription;

            CompassMenuEntry = new MenuEntry(Properties.Resources.COMPASS, Properties.Resources.ON);

            // Also negative: NoCompass true shows OFF.
            if (ScreenManager.LoadSaveConfig.GameCfg.NoCompass)
            {
                CompassMenuEntry.Text = Properties.Resources.OFF;
            }
            else
            {
                CompassMenuEntry.Text = Properties.Resources.ON;
            }

            CompassMenuEntry.Selected += CompassMenuEntrySelected;

            this.MenuEntries.Add(CompassMenuEntry);

            OpenupMenuEntry = new MenuEntry(Properties.Resources.OPENALL, Properties.Resources.ON);

            // OpenCampaign is positive, unlike the two flags above, so true shows ON.
            if (ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign)
            {
                OpenupMenuEntry.Text = Properties.Resources.ON;
            }
            else
            {
                OpenupMenuEntry.Text = Properties.Resources.OFF;
            }

            // The handler is attached in every case, but the entry is listed only in developer
            // mode.
            OpenupMenuEntry.Selected += OpenupEntrySelected;

            if (ScreenManager.LoadSaveConfig.GameCfg.DeveloperMode)
            {
                this.MenuEntries.Add(OpenupMenuEntry);
            }

            WatchIntroMenuEntry = new MenuEntry(Properties.Resources.VIEWINTRO);
            WatchIntroMenuEntry.Selected += WatchIntroEntrySelected;
            this.MenuEntries.Add(WatchIntroMenuEntry);

            BackMenuEntry = new MenuEntry(Properties.Resources.Back);
            BackMenuEntry.Selected += OnCancel;



            this.MenuEntries.Add(BackMenuEntry);

            this.menuoffset = new Vector2(0, 0);

            


        }

        private void OpenupEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Toggled in memory; written out only once OnCancel requests the save.
            ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign = ! ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign;

            if (ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign)
            {
                OpenupMenuEntry.Text = Properties.Resources.ON;
            }
            else
            {
                OpenupMenuEntry.Text = Properties.Resources.OFF;
            }


        }

        /// <summary>
        /// Event handler for when the Language menu entry is selected.
        /// </summary>
        void LanguageMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles 0 through 4: from 4 the increment gives 5, which wraps to 0.
            ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch++;

            if (ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch > 4)
            {
                ScreenManager.LoadSaveConfig.GameCfg.LanguageSwitch = 0;
            }

            SetLanguageText();
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This screen is exited before Credits is added, and the current network session is
            // passed on.
            this.ExitScreen();
            this.ScreenManager.AddScreen(new Credits(null, networkSession), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Weapon autoswitch menu entry is selected.
        /// </summary>
        void WeaponSwitchMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch = ! ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch;

            if (ScreenManager.LoadSaveConfig.GameCfg.NoAutoWeaponSwitch)
            {
                WeaponSwitchMenuEntry.Text = Properties.Resources.OFF;
            }
            else
            {
                WeaponSwitchMenuEntry.Text = Properties.Resources.ON;
            }
        }

        void CompassMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.NoCompass = !ScreenManager.LoadSaveConfig.GameCfg.NoCompass;

            if (ScreenManager.LoadSaveConfig.GameCfg.NoCompass)
            {
                CompassMenuEntry.Text = Properties.Resources.OFF;
            }
            else
            {
                CompassMenuEntry.Text = Properties.Resources.ON;
            }
        }

        void WatchIntroEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
            // The intro is started through a loading screen with a click sound, without exiting
            // this screen first.
            LoadingScreen.Load(ScreenManager, false, null, new PlayVideo("intro"));
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The save is requested before leaving so that toggles made here persist, then
            // MainOptions is added with no controlling player.
            ScreenManager.LoadSaveConfig.RequestSaveConfig();
            this.ExitScreen();

            ScreenManager.SoundBank.PlayCue("menu fades_01-01");

            ScreenManager.AddScreen(new MainOptions(ScreenManager, null), null);
        }



        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // The label fades with TransitionAlpha and sits 70 pixels above the bottom edge. It is
            // drawn in its own batch before base.Draw, so the menu is drawn over it.
            ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, "Version: 1.0.2", new Vector2(50, ScreenManager.ScreenHeight - 70), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
