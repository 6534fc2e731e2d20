/*
 * Builds the top-level menu of four large entries and sends each choice to the next screen.
 * Campaign goes through the loading screen to a new SinglePlayer screen, while Arcade and Options
 * close this menu and add their own screens. The Exit entry and a cancel press both open the same
 * confirmation screen, and accepting it saves the configuration and shuts the game down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using PeldaTix.NewMenu;
namespace PeldaTix.NewMenu
{
    class MainMenuScreen : MenuScreen
    {
        #region Initialization
        public MainMenuScreen(ScreenManager ScreenManager)
            : base("Main Menu")
        {
            // Entries appear in the order they are added to MenuEntries below, so this order is
            // the on-screen order from top to bottom.
            MenuEntry singlePlayerMenuEntry = new MenuEntry(Properties.Resources.Campaign);
            MenuEntry challengesMenuEntry = new MenuEntry(Properties.Resources.Arcade);
            MenuEntry optionsMenuEntry = new MenuEntry(Properties.Resources.Options);
            MenuEntry exitMenuEntry = new MenuEntry(Properties.Resources.Exit);

            singlePlayerMenuEntry.Selected += SinglePlayerMenuEntrySelected;
            challengesMenuEntry.Selected += ChallengesMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;
            singlePlayerMenuEntry.large = true;
            challengesMenuEntry.large = true;
            optionsMenuEntry.large = true;
            exitMenuEntry.large = true;
            MenuEntries.Add(singlePlayerMenuEntry);
            MenuEntries.Add(challengesMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
            menuoffset = new Vector2(0, 0);
        }
        #endregion

        #region Handle Input
        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The new SinglePlayer screen goes to LoadingScreen.Load rather than straight to
            // AddScreen, and this menu does not call ExitScreen itself, unlike the Arcade and
            // Options handlers.
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new SinglePlayer(ScreenManager));
            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
        }

        void ChallengesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In demo mode the menu stays open and a message box is pushed on top of it. Otherwise
            // this menu exits before the Arcade screen is added.
            if (ScreenManager.LoadSaveConfig.GameCfg.Demomode == true)
            {
                MessageBoxScreen screen = new MessageBoxScreen("Not available in demo", false);
                ScreenManager.AddScreen(screen, null);
            }
            else
            {
                ExitScreen();
                ScreenManager.AddScreen(new Arcade(ScreenManager, null), e.PlayerIndex);
                ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            }
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            ScreenManager.AddScreen(new MainOptions(ScreenManager, null), e.PlayerIndex);
            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
        }

        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Only Accepted is subscribed, so nothing in this class reacts when the confirmation
            // is declined.
            ExitScreen exitScreen = new ExitScreen();
            exitScreen.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(exitScreen, null);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The configuration save is requested and the gameexiting flag is raised before
            // Game.Exit is called.
            ScreenManager.LoadSaveConfig.RequestSaveConfig();
            ScreenManager.SoundBank.PlayCue("menu select_01");
            ScreenManager.gameexiting = true;
            ScreenManager.Game.Exit();
        }
        /// <summary>
        /// Cancel on the main menu asks to quit, through the same confirmation handler as the Exit
        /// entry.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen exitScreen = new ExitScreen();
            exitScreen.Accepted += ConfirmExitMessageBoxAccepted;
            ScreenManager.AddScreen(exitScreen, null);
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
