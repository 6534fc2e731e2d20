/*
 * A popup menu that lists bot match, time trial, survival, armless and duel, plus Back. Picking a
 * mode closes this screen and opens GameSetup for that game type. The single-player modes are
 * locked behind a campaign star total, which Update rebuilds every frame from the saved level
 * records, unless the saved config has OpenCampaign set. HandleInput samples gamepad connections
 * each frame before the base menu input runs, and the handlers refuse to start without the needed
 * controllers.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace PeldaTix.NewMenu
{
    internal class Arcade : MenuScreen
    {
        Microsoft.Xna.Framework.Net.NetworkSession networkSession;

        MenuEntry DeathmatchMenuEntry;
        MenuEntry ArmlessMenuEntry;
        MenuEntry SurvivalMenuEntry;
        MenuEntry TimeMenuEntry;

        /// <summary>
        /// True when player one can play: pad 0 connected in gamepad mode, and always true
        /// otherwise.
        /// </summary>
        bool Player1Connected;
        /// <summary>
        /// Half the sum of BestStars over all levels, rebuilt in Update.
        /// </summary>
        public float overallscore = 0f;

        /// <summary>
        /// Connection state of pads 0 and 1, read only by the duel gate.
        /// </summary>
        bool DM_Player1Connected = false;
        bool DM_Player2Connected = false;
        #region Initialization

        public Arcade(ScreenManager ScreenManager, Microsoft.Xna.Framework.Net.NetworkSession networkSession)
            : base(Properties.Resources.Options)
        {

            this.networkSession = networkSession;
            this.ScreenManager = ScreenManager;
            ScreenManager.currentIntro = null;
            IsPopup = true;

            DeathmatchMenuEntry = new MenuEntry(Properties.Resources.BotMatch);
            DeathmatchMenuEntry.Selected +=
                new System.EventHandler<PlayerIndexEventArgs>(DeathmatchMenuEntryEntrySelected);
            MenuEntries.Add(DeathmatchMenuEntry);
            DeathmatchMenuEntry.Info = Properties.Resources.BotDescription;

            TimeMenuEntry = new MenuEntry(Properties.Resources.TimeTrial);
            TimeMenuEntry.Selected +=
                new System.EventHandler<PlayerIndexEventArgs>(TimeMenuEntryEntrySelected);
            MenuEntries.Add(TimeMenuEntry);
            TimeMenuEntry.Info = Properties.Resources.TimeTrialDescription;

            SurvivalMenuEntry = new MenuEntry(Properties.Resources.Survival);
            SurvivalMenuEntry.Selected +=
                new System.EventHandler<PlayerIndexEventArgs>(SurvivalMenuEntryEntrySelected);
            MenuEntries.Add(SurvivalMenuEntry);
            SurvivalMenuEntry.Info = Properties.Resources.SurvivalDescription;

            ArmlessMenuEntry = new MenuEntry(Properties.Resources.Armless);
            ArmlessMenuEntry.Selected +=
                new System.EventHandler<PlayerIndexEventArgs>(ArmlessMenuEntrySelected);
            MenuEntries.Add(ArmlessMenuEntry);
            ArmlessMenuEntry.Info = Properties.Resources.ArmlessDescription;

            MenuEntry MultiMenuEntry = new MenuEntry(Properties.Resources.Duel);
            MultiMenuEntry.Selected +=
                new System.EventHandler<PlayerIndexEventArgs>(MultiMenuEntrySelected);
            MenuEntries.Add(MultiMenuEntry);
            MultiMenuEntry.Info = Properties.Resources.DuelDescription;
            MultiMenuEntry.large = true;

            DeathmatchMenuEntry.large = true;
            TimeMenuEntry.large = true;
            SurvivalMenuEntry.large = true;
            ArmlessMenuEntry.large = true;

            MenuEntry BackMenuEntry = new MenuEntry(Properties.Resources.Back);

            // Back goes through OnCancel, which returns to the main menu.
            BackMenuEntry.Selected += OnCancel;
            MenuEntries.Add(BackMenuEntry);

            menuoffset = new Vector2(0f, 0f);
        }


        #endregion

        #region Handle Input

        void MultiMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Duel needs both pads connected whatever the saved input setting.
            if (!DM_Player1Connected || !DM_Player2Connected)
            {
                MessageBoxScreen mb = new MessageBoxScreen("Two Gamepads need to be connected to play Duel", false);
                ScreenManager.AddScreen(mb, null);
                return;
            }

            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            ExitScreen();
            // Gamepad input is switched on in both the saved config and the live input state
            // before the duel setup opens.
            ScreenManager.LoadSaveConfig.GameCfg.GamePad = true;
            ScreenManager.input.UsingGamepads = ScreenManager.LoadSaveConfig.GameCfg.GamePad;
            ScreenManager.AddScreen(new GameSetup(this.ScreenManager, GameType.DEATHMATCH, 2, 2), e.PlayerIndex);
        }

        void DeathmatchMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Without player one's controller the selection is silently ignored.
            if (!Player1Connected)
            { return; }

            // For example, 45 stars earned gives an overallscore of 22.5, which clears this 20
            // gate but not time trial's 30.
            if (!ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign && overallscore < 20f )
            {
                MessageBoxScreen mb = new MessageBoxScreen("20 stars in campaign to access", false);
                ScreenManager.AddScreen(mb, null);
                return;
            }

            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            ExitScreen();
            ScreenManager.AddScreen(new GameSetup(this.ScreenManager, GameType.DEATHMATCH, 1, 1), e.PlayerIndex);
        }

        void TimeMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Player1Connected)
            { return; }

            // Time trial needs 30, survival 40 and armless 50.
            if (!ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign && overallscore < 30f)
            {
                MessageBoxScreen mb = new MessageBoxScreen("30 stars in campaign to access", false);
                ScreenManager.AddScreen(mb, null);
                return;
            }

            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            ExitScreen();
            ScreenManager.AddScreen(new GameSetup(this.ScreenManager, GameType.TIMETRIAL, 1, 1), e.PlayerIndex);
        }

        void SurvivalMenuEntryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Player1Connected)
            { return; }

            if (!ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign && overallscore < 40f)
            {
                MessageBoxScreen mb = new MessageBoxScreen("40 stars in campaign to access", false);
                ScreenManager.AddScreen(mb, null);
                return;
            }

            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            ExitScreen();
            ScreenManager.AddScreen(new GameSetup(this.ScreenManager, GameType.SURVIVAL, 1, 1), e.PlayerIndex);
        }

        void ArmlessMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Player1Connected)
            { return; }

            if (!ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign && overallscore < 50f)
            {
                MessageBoxScreen mb = new MessageBoxScreen("50 stars in campaign to access", false);
                ScreenManager.AddScreen(mb, null);
                return;
            }

            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
            ExitScreen();
            ScreenManager.AddScreen(new GameSetup(this.ScreenManager, GameType.ARMLESS, 1, 1), e.PlayerIndex);
        }


        #endregion

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.SoundBank.PlayCue("menu fades_01-01");
            ExitScreen();
            ScreenManager.AddScreen(new MainMenuScreen(ScreenManager), null);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            // Pads 0 and 1 are sampled every frame before base.HandleInput runs.
            DM_Player1Connected = input.CurrentGamePadStates[0].IsConnected;
            DM_Player2Connected = input.CurrentGamePadStates[1].IsConnected;

            if (ScreenManager.LoadSaveConfig.GameCfg.GamePad) Player1Connected = input.CurrentGamePadStates[0].IsConnected;
            else Player1Connected = true;

            base.HandleInput(input);
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Rebuilt from zero each frame: BestStars of 3, 2 and 1 give 6 / 2 = 3.
            overallscore = 0f;
            for (int i = 0; i < ScreenManager.LoadSaveConfig.GameCfg.LevelInfos.Length; i++)
            {
                overallscore += (float)ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[i].BestStars;
            }

            overallscore /= 2f;

            // coveredByOtherScreen is passed as false, so the base update treats this screen as
            // uncovered even when another screen lies over it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

    }
}
