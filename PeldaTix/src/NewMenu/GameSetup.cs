/*
 * Shows the setup menu for one of four game types, letting the player pick a map and adjust mode
 * options before starting. The constructor adds entries that depend on Gametype and Screens. The
 * level entry cycles MenuIndex through NextMap, then GetMap resolves the name, file and lock
 * state, so those two calls must run in that order. Option handlers change values directly on
 * ScreenManager.LoadSaveConfig.GameCfg, the shared config object, rather than on local copies.
 * HandleInput refreshes the gamepad flags each update, and both StartEntrySelected and Draw read
 * them for multi-screen deathmatch. Start hands MapFile to a new Engine through LoadingScreen, and
 * Back returns to the Arcade screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace PeldaTix.NewMenu
{
    class GameSetup : MenuScreen
    {
        /// <summary>
        /// Which of these entries exist depends on the game type. Frag and time entries exist only
        /// for DEATHMATCH, Bots only when it also has one screen, Diff for ARMLESS and SURVIVAL,
        /// Enemies for SURVIVAL, and NoHook and WorldSpin for TIMETRIAL. Any other entry stays
        /// null.
        /// </summary>
        private MenuEntry LevelMenuEntry;
        private MenuEntry StartGameMenuEntry;
        private MenuEntry FragMenuEntry;
        private MenuEntry TimeMenuEntry;
        private MenuEntry EnemiesEntry;
        private MenuEntry DiffEntry;
        private MenuEntry WorldSpinEntry;
        private MenuEntry NoHookEntry;
        private MenuEntry BotsEntry;
        private MenuEntry BackMenuEntry;

        /// <summary>
        /// Both are written only by GetMap. MapName is shown and used in messages, while MapFile is
        /// the value passed to Engine.
        /// </summary>
        public string MapName;
        public string MapFile;
        public GameType Gametype;
        public int Screens;
        public int Players;
        /// <summary>
        /// Index into the current game type's map list in GetMap. The valid range is 0–3 for
        /// DEATHMATCH, 0–2 for ARMLESS, 0–4 for SURVIVAL and 0–2 for TIMETRIAL.
        /// </summary>
        public int MenuIndex = 0;
        /// <summary>
        /// GetMap recomputes this flag every time it runs. StartEntrySelected reads it to block
        /// starting a map that has not been beaten.
        /// </summary>
        bool NoMapAccess = false;
        /// <summary>
        /// These flags are overwritten in every HandleInput call from gamepad slots 0 and 1.
        /// </summary>
        bool Player1Connected = false;
        bool Player2Connected = false;
        /// <summary>
        /// Advances one step and wraps to 0 past the last map for the current type. For example,
        /// DEATHMATCH at 3 becomes 4, which is greater than 3, so it wraps to 0. Each bound must
        /// match the number of branches in GetMap. Otherwise GetMap would match no branch and leave
        /// MapName and MapFile from the previous map.
        /// </summary>
        public void NextMap()
        {
            MenuIndex += 1;
            if (MenuIndex > 3 && Gametype == GameType.DEATHMATCH)
            {
                MenuIndex = 0;
            }
            if (MenuIndex > 2 && Gametype == GameType.ARMLESS)
            {
                MenuIndex = 0;
            }
            if (MenuIndex > 4 && Gametype == GameType.SURVIVAL)
            {
                MenuIndex = 0;
            }
            if (MenuIndex > 2 && Gametype == GameType.TIMETRIAL)
            {
                MenuIndex = 0;
            }
        }
        /// <summary>
        /// Resets the strike and Info first so a previous map's text or lock doesn't carry over. It
        /// then picks the map by Gametype and MenuIndex. A map is locked when its LevelInfos entry
        /// is not Beaten. One LevelInfos slot can serve several modes: INTERFERENCE reads slot 3 in
        /// DEATHMATCH, ARMLESS and SURVIVAL. The shown maps do not all map one-to-one to
        /// consecutive slots.
        /// </summary>
        public void GetMap()
        {
            NoMapAccess = false;
            LevelMenuEntry.strike = false;
            LevelMenuEntry.Info = "";
            if (Gametype == GameType.DEATHMATCH)
            {
                if (MenuIndex == 0)
                {
                    MapName = "WARREN";
                    MapFile = "DM_Warren";
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[2].Beaten) { NoMapAccess = true; } 
                }
                else if (MenuIndex == 1)
                {
                    MapName = "INTERFERENCE";
                    MapFile = "DM_Interference"; if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[3].Beaten) { NoMapAccess = true; } 
                }
                else if (MenuIndex == 2)
                {
                    MapName = "HUNT";
                    MapFile = "DM_Hunt"; if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[5].Beaten) { NoMapAccess = true; } 
                }
                else if (MenuIndex == 3)
                {
                    MapName = "Ruins";
                    MapFile = "DM_Ruins"; if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[6].Beaten) { NoMapAccess = true; } 
                }
            }
            else if (Gametype == GameType.ARMLESS)
            {
                if (MenuIndex == 0)
                {
                    MapName = "ABDUCTION";
                    MapFile = "Armless_Abduction";
                    // Best time is shown only when ArmlessTime is above 0, so a level with no
                    // recorded time keeps an empty Info.
                    if (this.ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[1].ArmlessTime > 0){LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestTime + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[1].ArmlessTime.ToString() + " seconds"; } if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[1].Beaten) { NoMapAccess = true; } 
                }
                else if (MenuIndex == 1)
                {
                    MapName = "INTERFERENCE";
                    MapFile = "Armless_Interference";
                    if (this.ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[3].ArmlessTime > 0) { LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestTime + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[3].ArmlessTime.ToString() + " seconds"; } if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[3].Beaten) { NoMapAccess = true; } 
                }
                else if (MenuIndex == 2)
                {
                    MapName = "CRATER";
                    MapFile = "Armless_Crater";
                    if (ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[9].ArmlessTime > 0) { LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestTime + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[9].ArmlessTime.ToString() + " seconds"; } if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[9].Beaten) { NoMapAccess = true; } 
                }
            } 
           else if (Gametype == GameType.SURVIVAL)
            {
                if (MenuIndex == 0)
                {
                    MapName = "INTERFERENCE";
                    // Unlike the time modes, SURVIVAL always shows the best score, even when it is
                    // 0.
                    MapFile = "Survival_Interference"; LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestScore + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[3].SurvivalScore.ToString();
                    if(!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[3].Beaten){NoMapAccess = true;}
                }
                else if (MenuIndex == 1)
                {
                    MapName = "CHASM";
                    MapFile = "Survival_Chasm"; LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestScore + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[4].SurvivalScore.ToString();
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[4].Beaten){NoMapAccess = true;}
                }
                else if (MenuIndex == 2)
                {
                    MapName = "HUNT";
                    MapFile = "Survival_Hunt"; LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestScore + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[5].SurvivalScore.ToString();
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[5].Beaten){NoMapAccess = true;}
                }
                else if (MenuIndex == 3)
                {
                    MapName = "RUINS";
                    MapFile = "Survival_Ruins"; LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestScore + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[6].SurvivalScore.ToString();
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[6].Beaten) { NoMapAccess = true; }
                }
                else if (MenuIndex == 4)
                {
                    MapName = "CRATER";
                    MapFile = "Survival_Crater"; LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestScore + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[9].SurvivalScore.ToString();
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[9].Beaten){NoMapAccess = true;}
                }
            }
            // This is a plain if instead of else if. Because Gametype holds one value, only one of
            // the mode blocks can run either way.
            if (Gametype == GameType.TIMETRIAL)
            {
                if (MenuIndex == 0)
                {
                    MapName = "CHASM";
                    MapFile = "Oxygen_Chasm"; 
                    // Best time is shown only when TimeTrialTime is above 0.
                    if (ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[4].TimeTrialTime > 0) { LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestTime + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[4].TimeTrialTime.ToString() + " seconds"; }
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[4].Beaten){NoMapAccess = true;}
                }
                else if (MenuIndex == 1)
                {
                    MapName = "RUINS";
                    MapFile = "Oxygen_Ruins";
                    if (ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[6].TimeTrialTime > 0) { LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestTime + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[6].TimeTrialTime.ToString() + " seconds"; }
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[6].Beaten){NoMapAccess = true;}
                }
                else if (MenuIndex == 2)
                {
                    MapName = "HIGHLANDS";
                    MapFile = "Oxygen_Highlands";
                    if (ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[8].TimeTrialTime > 0) {  LevelMenuEntry.Info = PeldaTix.Properties.Resources.BestTime + ": " + ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[8].TimeTrialTime.ToString() + " seconds"; }
                    if (!ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[8].Beaten) { NoMapAccess = true; }
                }
            }
            // A lock replaces any best time or score set above with the CompleteToAccess text,
            // with its MAPNAME placeholder filled in, and marks the entry struck.
            if (NoMapAccess)
            {
                LevelMenuEntry.Info = PeldaTix.Properties.Resources.CompleteToAccess.Replace("MAPNAME",MapName); 
                LevelMenuEntry.strike = true;
            }
        }
        public string BoolToText(bool boo)
        {
            if (boo) { return PeldaTix.Properties.Resources.ON; }
            return PeldaTix.Properties.Resources.OFF;
        }
        /// <summary>
        /// Used with SurvialEnemyType, which EnemyEntrySelected cycles from 0 to 3. Any value other
        /// than 1, 2 or 3, including 0, shows ALL.
        /// </summary>
        public string EnemyToText(int type)
        {
            if (type == 1) { return "FLOATERS"; }
            if (type == 2) { return "TRIBALS"; }
            if (type == 3) { return "JUMPERS"; }
            return "ALL";
        }
        /// <summary>
        /// Only 1 and 2 have their own labels, so 3 and any other value show HARD.
        /// </summary>
        public string DiffToText(int diff)
        {
            if (diff == 1) { return "EASY"; }
            if (diff == 2) { return "MEDIUM"; }
            return "HARD";
        }
        /// <summary>
        /// Entries are added in display order, with the level entry first and Start and Back last.
        /// GetMap has to run before LevelMenuEntry.Text is set because it fills MapName. Here the
        /// text is used as given, but LevelEntrySelected upper-cases it.
        /// </summary>
        public GameSetup(ScreenManager ScreenManager, GameType Gametype, int Screens, int Players)
            : base("Options")
        {
            TransitionOffTime = TimeSpan.FromSeconds(1.0);
            this.ScreenManager = ScreenManager;
            this.Gametype = Gametype;
            this.Screens = Screens;
            this.Players = Players;
            LevelMenuEntry = new MenuEntry("");
            LevelMenuEntry.Selected += LevelEntrySelected;
            MenuEntries.Add(LevelMenuEntry);
            LevelMenuEntry.large = true;
            GetMap();
            LevelMenuEntry.Text = MapName;
            if (Gametype == GameType.DEATHMATCH)
            {
                // A stored limit of 0 is shown as NONE, matching the text FragEntrySelected uses.
                if (ScreenManager.LoadSaveConfig.GameCfg.FragLimit == 0)
                {
                    FragMenuEntry = new MenuEntry(PeldaTix.Properties.Resources.FragLimit, "NONE");
                }
                else
                {
                    FragMenuEntry = new MenuEntry(PeldaTix.Properties.Resources.FragLimit, ScreenManager.LoadSaveConfig.GameCfg.FragLimit.ToString());
                }
                FragMenuEntry.Selected += FragEntrySelected;
                MenuEntries.Add(FragMenuEntry);

                if (ScreenManager.LoadSaveConfig.GameCfg.TimeLimit == 0)
                {
                    TimeMenuEntry = new MenuEntry(PeldaTix.Properties.Resources.TimeLimit, "NONE");
                }
                else
                {
                    TimeMenuEntry = new MenuEntry(PeldaTix.Properties.Resources.TimeLimit, ScreenManager.LoadSaveConfig.GameCfg.TimeLimit.ToString());
                }
                
                TimeMenuEntry.Selected += TimeEntrySelected;
                MenuEntries.Add(TimeMenuEntry);
                // The bots option appears only for a single-screen deathmatch.
                if (Screens == 1)
                {
                    BotsEntry = new MenuEntry(PeldaTix.Properties.Resources.Bots, ScreenManager.LoadSaveConfig.GameCfg.BotNumber.ToString());
                    BotsEntry.Selected += BotEntrySelected;
                    MenuEntries.Add(BotsEntry);
                }
            }
            else if (Gametype == GameType.ARMLESS)
            {
                DiffEntry = new MenuEntry(PeldaTix.Properties.Resources.Difficulty, DiffToText(ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty));
                DiffEntry.Selected += DiffEntrySelected;
                MenuEntries.Add(DiffEntry);
            }
            else if (Gametype == GameType.SURVIVAL)
            {
                DiffEntry = new MenuEntry(PeldaTix.Properties.Resources.Speed, DiffToText(ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty));
                DiffEntry.Selected += DiffEntrySelected;
                MenuEntries.Add(DiffEntry);
                EnemiesEntry = new MenuEntry(PeldaTix.Properties.Resources.Enemies, EnemyToText(ScreenManager.LoadSaveConfig.GameCfg.SurvialEnemyType));
                EnemiesEntry.Selected += EnemyEntrySelected;
                MenuEntries.Add(EnemiesEntry);
            }
            else if (Gametype == GameType.TIMETRIAL)
            {
                NoHookEntry = new MenuEntry(PeldaTix.Properties.Resources.NoHook, BoolToText(ScreenManager.LoadSaveConfig.GameCfg.Hook));
                NoHookEntry.Selected += NoHookEntrySelected;
                NoHookEntry.Info = PeldaTix.Properties.Resources.NoHookDescription;
                MenuEntries.Add(NoHookEntry);
                // WorldSpinEntry gets its handler here but is never added to MenuEntries.
                WorldSpinEntry = new MenuEntry("WORLDSPIN", BoolToText(ScreenManager.LoadSaveConfig.GameCfg.WorldSpin));
                WorldSpinEntry.Selected += WorldSpinEntrySelected;
            }
            // Start and Back are always added, whatever the game type, so they follow any
            // mode-specific entries.
            StartGameMenuEntry = new MenuEntry(PeldaTix.Properties.Resources.StartGame);
            StartGameMenuEntry.Selected += StartEntrySelected;
            MenuEntries.Add(StartGameMenuEntry);
            BackMenuEntry = new MenuEntry(PeldaTix.Properties.Resources.Back);
            BackMenuEntry.Selected += OnCancel;
            MenuEntries.Add(BackMenuEntry);
            menuoffset = new Vector2(0, 0);
        }
        /// <summary>
        /// Top-left position of the first controller icon. HandleInput updates it and Draw reads
        /// it.
        /// </summary>
        public Vector2 controllerspots = Vector2.Zero;
        /// <summary>
        /// NextMap must run before GetMap so the new index is the one resolved. The text is then
        /// refreshed from the new MapName.
        /// </summary>
        void LevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            NextMap();
            GetMap();
            LevelMenuEntry.Text = MapName.ToUpper();
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Cycles the bot count through 1, 2, 3, 4 and back to 1. From 4 it becomes 5, which is
        /// above 4, so it is reset to 1.
        /// </summary>
        void BotEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            ScreenManager.LoadSaveConfig.GameCfg.BotNumber = ScreenManager.LoadSaveConfig.GameCfg.BotNumber + 1;
            if (ScreenManager.LoadSaveConfig.GameCfg.BotNumber > 4) { ScreenManager.LoadSaveConfig.GameCfg.BotNumber = 1; }
            BotsEntry.Text = ScreenManager.LoadSaveConfig.GameCfg.BotNumber.ToString();
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Flips Hook in the shared config and shows the new state as ON or OFF.
        /// </summary>
        void NoHookEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.Hook = !ScreenManager.LoadSaveConfig.GameCfg.Hook;
            NoHookEntry.Text = BoolToText(ScreenManager.LoadSaveConfig.GameCfg.Hook);
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        void WorldSpinEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.WorldSpin = !ScreenManager.LoadSaveConfig.GameCfg.WorldSpin;
            WorldSpinEntry.Text = BoolToText(ScreenManager.LoadSaveConfig.GameCfg.WorldSpin);
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Cycles through 1, 2, 3 and back to 1. ARMLESS and SURVIVAL both use this handler, so
        /// they share the same ArcadeDifficulty value.
        /// </summary>
        void DiffEntrySelected(object sender, PlayerIndexEventArgs e)
        {            
            ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty = ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty + 1;
            if (ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty > 3) { ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty = 1; }
            DiffEntry.Text = DiffToText(ScreenManager.LoadSaveConfig.GameCfg.ArcadeDifficulty);
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Cycles through 0, 1, 2, 3 and back to 0, where 0 shows ALL.
        /// </summary>
        void EnemyEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.SurvialEnemyType = ScreenManager.LoadSaveConfig.GameCfg.SurvialEnemyType + 1;
            if (ScreenManager.LoadSaveConfig.GameCfg.SurvialEnemyType > 3) { ScreenManager.LoadSaveConfig.GameCfg.SurvialEnemyType = 0; }
            EnemiesEntry.Text = EnemyToText(ScreenManager.LoadSaveConfig.GameCfg.SurvialEnemyType);
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Steps through 0, 5, 10, 15, 20 and back to 0. For example, 20 + 5 = 25 is above 20, so
        /// it resets to 0 and shows NONE. A stored value off the 5-grid such as 7 goes 12, 17, 22,
        /// then 0.
        /// </summary>
        void FragEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.LoadSaveConfig.GameCfg.FragLimit = ScreenManager.LoadSaveConfig.GameCfg.FragLimit + 5;
            if(ScreenManager.LoadSaveConfig.GameCfg.FragLimit > 20){ScreenManager.LoadSaveConfig.GameCfg.FragLimit = 0;}
            if (ScreenManager.LoadSaveConfig.GameCfg.FragLimit == 0)
            {
                FragMenuEntry.Text = "NONE";
            }
            else
            {
                FragMenuEntry.Text = ScreenManager.LoadSaveConfig.GameCfg.FragLimit.ToString();
            }
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Uses the same 0 to 20 cycle in steps of 5 as the frag limit, with 0 shown as NONE.
        /// </summary>
        void TimeEntrySelected(object sender, PlayerIndexEventArgs e)
        {            
            ScreenManager.LoadSaveConfig.GameCfg.TimeLimit = ScreenManager.LoadSaveConfig.GameCfg.TimeLimit + 5;
            if (ScreenManager.LoadSaveConfig.GameCfg.TimeLimit > 20){ScreenManager.LoadSaveConfig.GameCfg.TimeLimit = 0;}
            if (ScreenManager.LoadSaveConfig.GameCfg.TimeLimit == 0)
            {
                TimeMenuEntry.Text = "NONE";
            }
            else
            {
                TimeMenuEntry.Text = ScreenManager.LoadSaveConfig.GameCfg.TimeLimit.ToString();
            }
            ScreenManager.SoundBank.PlayCue("menu ticks_02");
        }
        /// <summary>
        /// Runs two checks, and each one shows a message box and returns without starting. Only
        /// when both pass does it clear currentIntro and queue an Engine built from Gametype,
        /// MapFile, Screens and Players behind a loading screen.
        /// </summary>
        void StartEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            //two players needed for duels
            if (Gametype == GameType.DEATHMATCH && Screens > 1)
            {
                if (!Player1Connected || !Player2Connected)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen("Two Gamepads need to be connected to play Duel", false);
                    ScreenManager.AddScreen(messageBox, null);
                    return;
                }
            }
            
            // OpenCampaign being true bypasses the lock check, so a map GetMap marked locked can
            // still start.
            if (!ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign && NoMapAccess)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Complete " + MapName + " in Campaign to access", false);
                ScreenManager.AddScreen(messageBox, null);
                return;
            }
            ScreenManager.currentIntro = null;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]{new Engine(Gametype, MapFile, Screens, Players, null)});
            ScreenManager.SoundBank.PlayCue("menu select_01");
        }
        /// <summary>
        /// Plays the fade cue, exits this screen and adds a fresh Arcade screen. Back selection is
        /// wired to this same method.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.SoundBank.PlayCue("menu fades_01-01");
            ExitScreen();
            ScreenManager.AddScreen(new NewMenu.Arcade(ScreenManager, null), null);
        }
        /// <summary>
        /// Refreshes the connection flags and the icon position before base.HandleInput. That way
        /// any Start selection handled by the base call sees the current pad state.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            Player1Connected = input.CurrentGamePadStates[0].IsConnected;
            Player2Connected = input.CurrentGamePadStates[1].IsConnected;
            // Icons are placed at the Back entry's mouse_position plus 80 on each axis.
            controllerspots = BackMenuEntry.mouse_position + new Vector2(80,80);
            base.HandleInput(input);
        }


        /// <summary>
        /// Only in multi-screen deathmatch does it draw one icon per pad before the menu. The
        /// second icon sits 90 pixels right of the first. A connected pad uses controller1 or
        /// controller2, and a disconnected one uses controller0. TransitionAlpha is applied so the
        /// icons fade with the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Gametype == GameType.DEATHMATCH && Screens > 1)
            {
                ScreenManager.SpriteBatch.Begin();
                if (Player1Connected)
                {
                    ScreenManager.SpriteBatch.Draw(ScreenManager.controller1,controllerspots, new Color(Color.White, TransitionAlpha));
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(ScreenManager.controller0, controllerspots, new Color(Color.White, TransitionAlpha));
                }
                if (Player2Connected)
                {
                    ScreenManager.SpriteBatch.Draw(ScreenManager.controller2, controllerspots+new Vector2(90,0), new Color(Color.White, TransitionAlpha));
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(ScreenManager.controller0, controllerspots + new Vector2(90, 0), new Color(Color.White, TransitionAlpha));
                }
                ScreenManager.SpriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}
