/*
 * Builds the pause popup that sits over a running game. It lists the entries for the current mode:
 * single-player, level editor or networked session. Each entry's handler either closes the popup,
 * opens the options screen, asks to confirm quitting, or reloads through LoadingScreen with a new
 * Engine. Outside the editor the constructor also builds a stats text block. Update cycles a set
 * of tips, fading each in and out on real time, and Draw renders the tip and stats over a darkened
 * game before the base menu draws the entries.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using PeldaTix.Capsized;
using PeldaTix.Properties;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Null means a single-player game; this picks the menu layout in the constructor and the
        /// set of entries the handlers can be reached from.
        /// </summary>
        private NetworkSession networkSession;
        private Engine engine;
        private bool dead;
        public System.Collections.Generic.List<System.String> Tips;
        /// <summary>
        /// TipsAlpha moves in steps of 5 between 0 and 255, so it lands on both ends exactly.
        /// </summary>
        public int TipIndex, TipsAlpha;
        /// <summary>
        /// Real time in seconds at which the current tip starts fading out; starting at 0 makes the
        /// first Update move at once to the tip after the random pick.
        /// </summary>
        public double nextTip;
        /// <summary>
        /// Half the measured width of the current tip, set in Update and used by Draw to centre the
        /// tip.
        /// </summary>
        public float TipWidth;
        public System.String gameInfo;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(Engine engine, NetworkSession networkSession, bool dead, bool checkpoint)
            : base("Paused")
        {
            this.networkSession = networkSession;
            this.engine = engine;
            this.dead = dead;

            // Both the field and the parameter are cleared here, so the checks below see false
            // whatever the caller passed.
            this.dead = false;
            dead = false;

            engine.ScreenManager.SoundBank.PlayCue("menu fades_02-01");

            this.IsPopup = true;

            Tips = new List<string>();
            Tips.Add(Resources.Tip1);
            Tips.Add(Resources.Tip2);
            Tips.Add(Resources.Tip3);
            Tips.Add(Resources.Tip4);
            Tips.Add(Resources.Tip5);
            Tips.Add(Resources.Tip6);
            Tips.Add(Resources.Tip7);
            Tips.Add(Resources.Tip8);
            Tips.Add(Resources.Tip9);
            Tips.Add(Resources.Tip10);

            // Picks the starting tip with Engine.RandomBetween over 0 to Tips.Count, cut down to
            // an int.
            TipIndex = (int)Engine.RandomBetween(0, Tips.Count);

            // The editor shows no stats, which leaves gameInfo null; Draw then skips the tip and
            // stats block entirely.
            if (engine.gametype != GameType.EDITOR)
            {
                // Assumes Gamecode is a CapsizedGame in every mode except the editor; otherwise
                // the cast throws.
                CapsizedGame temp = (CapsizedGame)engine.Gamecode;
                // Starts with the level number and the level name, with underscores turned into
                // spaces and the name in upper case. For example, level 3 named "dark_cave" gives
                // "3: DARK CAVE" followed by a blank line.
                this.gameInfo = (temp.levelnumber).ToString() + ": " + engine.Level.Replace("_", " ").ToUpper() + "\n\n";
                // Rounds the play time to whole seconds before it is formatted, so 125.6 seconds
                // is shown as 00:02:06.
                gameInfo += Resources.CURRENTTIME + ": " + TimeSpan.FromSeconds(Math.Round(engine.TotalSeconds)).ToString() + "\n";
                if (engine.gametype == GameType.MAIN)
                {
                    gameInfo += Resources.SECRETSFOUND + ": " + temp.SecretsFound.ToString() + "/" + temp.SecretCount.ToString() + "\n";
                    gameInfo += Resources.DEATHS + ": " + temp.PlayerDeaths.ToString() + "\n";
                }

                if (engine.gametype == GameType.MAIN)
                {
                    // Difficulty 1, 2 and 3 map to easy, medium and hard; any other value leaves
                    // the label with nothing after it.
                    gameInfo += Resources.Difficulty + ": ";
                    if (engine.Config.GameDifficulty == 1)
                    {
                        gameInfo += Resources.EASY;
                    }
                    else if (engine.Config.GameDifficulty == 2)
                   {
                       gameInfo += Resources.MEDIUM;
                   }
                   else if (engine.Config.GameDifficulty == 3)
                   {
                       gameInfo += Resources.HARD;
                   }
                }
            }

            // Create our menu entries.

             if (!dead)
             {
                 MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.RESUME);
                 resumeGameMenuEntry.Selected += ResumeGameEntrySelected;
                 MenuEntries.Add(resumeGameMenuEntry);
             }
             else
             {
             noexit = true;
             }

                      

             if (networkSession == null)
             {
                 // Single player menus

                 if (engine.gametype != GameType.EDITOR)
                 {

                     if (checkpoint == true)
                     {
                         // This entry also shows the RESUME text, but it reloads the level named
                         // "Checkpoint" instead of closing the popup.
                         MenuEntry checkpointGameMenuEntry = new MenuEntry(Resources.RESUME);
                         checkpointGameMenuEntry.Selected += CheckpointGameMenuEntrySelected;
                         MenuEntries.Add(checkpointGameMenuEntry);
                     }
                 }

                 MenuEntry restartGameMenuEntry = new MenuEntry(Resources.RESTART);
                 restartGameMenuEntry.Selected += RestartGameMenuEntrySelected;
                 MenuEntries.Add(restartGameMenuEntry);

                 // The edit entry appears only in developer mode outside the editor; the editor
                 // gets a play-level entry instead.
                 if (engine.gametype != GameType.EDITOR && engine.ScreenManager.LoadSaveConfig.GameCfg.DeveloperMode)
                 {
                     MenuEntry restartGameMenuEntry2 = new MenuEntry("EDIT MAP");
                     restartGameMenuEntry2.Selected += EditGameMenuEntrySelected;
                     MenuEntries.Add(restartGameMenuEntry2);
                 }
                 else if (engine.gametype == GameType.EDITOR)
                 {
                     MenuEntry playLevelMenuEntry = new MenuEntry("PLAY LEVEL");
                     playLevelMenuEntry.Selected += PlayLevelMenuEntrySelected;
                     MenuEntries.Add(playLevelMenuEntry);
                 }

                 MenuEntry optionsMenuEntry = new MenuEntry(Resources.Options);
                 optionsMenuEntry.Selected += OptionsMenuEntrySelected;
                 MenuEntries.Add(optionsMenuEntry);

                 MenuEntry quitGameMenuEntry = new MenuEntry(Resources.Exit);
                 quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
                 MenuEntries.Add(quitGameMenuEntry);
             }
             else
             {
                 // Networked session menu
                 if (networkSession.IsHost)
                 {
                     MenuEntry returnToLobbyMenuEntry = new MenuEntry("Return to Lobby");
                     returnToLobbyMenuEntry.Selected += ReturnToLobbyMenuEntrySelected;
                     MenuEntries.Add(returnToLobbyMenuEntry);
                 }

                 // The host ends the session for everyone, while other players only leave it.
                 string leaveText = networkSession.IsHost ? "End Session" : "Leave Session";

                 MenuEntry leaveMenuEntry = new MenuEntry(leaveText);
                 leaveMenuEntry.Selected += LeaveSessionMenuEntrySelected;
                 MenuEntries.Add(leaveMenuEntry);
             }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the resume menu entry is selected.
        /// </summary>

        void ResumeGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.SoundBank.PlayCue("menu select_01");
            // Closes the popup by the same route as a cancel press.
            OnCancel(e.PlayerIndex);
        }

        void PlayLevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string level = engine.Level;
            // Starts a fresh main-mode game of the level being edited, with one screen and one
            // player.
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new Engine(GameType.MAIN, level, 1, 1, null));
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Closes this popup first, so the options screen stands in its place over the game.
            ExitScreen();
            ScreenManager.AddScreen(new Options(engine, networkSession), ControllingPlayer);
            ScreenManager.SoundBank.PlayCue("menu fades_02-01");
        }

        void RestartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.SoundBank.PlayCue("menu select_01");
            string level = engine.Level;
            GameType temp = engine.gametype;
            // Reloads the same level in the same game type, keeping the current screen and player
            // counts.
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                                               new Engine(temp, level, engine.ScreenCount, engine.PlayerCount, null));
        }


        void CheckpointGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameType temp = engine.gametype;
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                                            new Engine(temp, "Checkpoint", engine.ScreenCount, engine.PlayerCount, null));
        }



        /// <summary>
        /// Reopens the current level in the editor, with one screen and one player.
        /// </summary>
        void EditGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string level = engine.Level;
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                                               new Engine(GameType.EDITOR, level, 1, 1, null));
        }

        private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
             ExitScreen confirmQuitMessageBox = new ExitScreen();

             // Only acceptance is handled here.
             confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

             ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.SoundBank.PlayCue("menu fades_01-01");
            // Leaves the game and loads the background and main menu screens, with no controlling
            // player.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(ScreenManager));
        }


        /// <summary>
        /// Event handler for the "return to lobby" menu entry. Ends the
        /// game when the session is currently playing.
        /// </summary>
        void ReturnToLobbyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The call is made only while a game is being played; in any other session state
            // nothing happens.
            if (networkSession.SessionState == NetworkSessionState.Playing)
            {
                networkSession.EndGame();
            }
        }


        /// <summary>
        /// Event handler for the "end session" or "leave session" menu entry.
        /// </summary>
        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Once nextTip has passed, the tip fades out by 5 per update. When it reaches 0, the
            // next tip is chosen, wrapping to the first, and is shown for 5 seconds of real time.
            // Until then it fades back in, which takes 51 updates to go from 0 to 255.
            if (nextTip < gameTime.TotalRealTime.TotalSeconds)
            {
                if (TipsAlpha != 0)
                {
                    TipsAlpha -= 5;
                }
                else
                {
                    TipIndex++;
                    if (TipIndex == Tips.Count) { TipIndex = 0; }
                    TipWidth = ScreenManager.fontsmall.MeasureString(Tips[TipIndex].ToUpper()).X / 2;
                    nextTip = gameTime.TotalRealTime.TotalSeconds + 5;
                }
            }
            else
            {
                if (TipsAlpha < 255) { TipsAlpha += 5; }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens the game underneath to two thirds of the transition alpha; at full alpha,
            // 255 becomes 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // gameInfo is null only in the editor, so the tip and stats are drawn there for no
            // mode but the editor's absence.
            if (gameInfo != null)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, "TIP:", new Vector2(ScreenManager.ScreenCenter.X - ScreenManager.fontsmall.MeasureString("TIP:").X / 2, 50), new Color(Color.White, TransitionAlpha));

                // The tip fades with both its own alpha and the screen transition, taking
                // whichever is lower.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, Tips[TipIndex].ToUpper(), 
                    new Vector2(ScreenManager.ScreenCenter.X - TipWidth, 50 + ScreenManager.fontsmall.MeasureString("TIP:").Y), 
                    new Color(Color.White, Math.Min((byte)TipsAlpha, TransitionAlpha)));

                // The stats sit 50 pixels in from the left and bottom edges, lifted by their
                // measured height so that multi-line text stays on screen.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, gameInfo, 
                    new Vector2(50, ScreenManager.ScreenHeight - 50 - ScreenManager.fontsmall.MeasureString(gameInfo).Y), new Color(Color.White, TransitionAlpha));
                ScreenManager.SpriteBatch.End();
            }

            // Drawn last, so the menu entries appear above the tips and stats.
            base.Draw(gameTime);
        }

        #endregion
    }
}
