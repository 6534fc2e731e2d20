/*
 * Runs the single-player campaign map screen. The constructor builds Level objects from the saved
 * LevelInfos, scales their map positions to the current resolution and links beaten levels to the
 * levels they unlock. HandleInput moves the selection with the mouse or the menu keys, cycles
 * difficulty, opens statistics message boxes and starts the chosen level through LoadingScreen
 * after setting up the shared intro slides on ScreenManager. Update fades each level's alpha and
 * totals the saved stars. Draw renders the map overlay into an offscreen target, then layers it
 * through the bloom pass over a scrolling star background.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PeldaTix.Properties;
using PeldaTix.Debug.Drawing;

namespace PeldaTix.NewMenu
{
    class SinglePlayer : GameScreen
    {
        #region Fields

        /// <summary>
        /// Icon texture drawn at every level's map position; it and path are loaded in LoadContent.
        /// </summary>
        public Texture2D level;
        /// <summary>
        /// Full-screen path overlay, loaded as "Menu/path-" plus lastaccess, so the picture follows
        /// how far the campaign is unlocked.
        /// </summary>
        public Texture2D path;
        /// <summary>
        /// Its thickness depends on the back buffer width; it is created and loaded in LoadContent.
        /// </summary>
        public LineBrush LevelLine;

        /// <summary>
        /// Built in the same order as GameCfg.LevelInfos, so index i here and in LevelInfos
        /// describe the same level.
        /// </summary>
        public List<Level> Levels;
        /// <summary>
        /// Index of SelectedLevel in Levels. It is -1 while the mouse hovers over no level, because
        /// IndexOf returns -1 for null.
        /// </summary>
        int SelectedLevelIndex;
        /// <summary>
        /// In mouse mode SelectedLevel holds only the level currently under the cursor.
        /// LastSelectedLevel keeps the level selected on the previous frame, so the level stats
        /// button still has a target after the cursor leaves the icon.
        /// </summary>
        Level SelectedLevel, LastSelectedLevel;
        
        /// <summary>
        /// Filled by the IsMenuSelect and IsMenuCancel out parameters and passed to LoadingScreen
        /// as the controlling player.
        /// </summary>
        PlayerIndex Selector;
        
        /// <summary>
        /// Offscreen target the size of the back buffer. DrawFullBright renders the map overlay
        /// into it and Draw hands it to the bloom pass.
        /// </summary>
        RenderTarget2D fullbrightTarget;
        
        /// <summary>
        /// Refreshed on every HandleInput call. DrawFullBright uses these flags to choose
        /// controller icons, and the level launch counts them as the number of players.
        /// </summary>
        bool Player1Connected;
        bool Player2Connected;

        /// <summary>
        /// Sum of BestStars over all levels, rebuilt in every Update. The stats box halves it, so a
        /// total of 9 shows as 4.5 stars.
        /// </summary>
        float overallscore;

        /// <summary>
        /// One-based index of the selected level after construction, used only to pick the path
        /// texture.
        /// </summary>
        int lastaccess;

        #endregion

        #region Methods

        /// <summary>
        /// Maps 2 to "Medium" and 3 to "Hard". Every other value, including 1, 0 and out-of-range
        /// numbers, falls through to "Easy".
        /// </summary>
        public string GameDiff(int Diff)
        {
            if (Diff == 2)
            {
                return "Medium";
            }
            if (Diff == 3)
            {
                return "Hard";
            }
            return "Easy";
        }

        /// <summary>
        /// Screen anchors for the buttons, stats and star rows. The constructor sets them from a
        /// 1920x1080 layout multiplied by ScreenRatio.
        /// </summary>
        Vector2 difficultybutton;
        Vector2 controllerspots;
        Vector2 levelstatsSpot;
        Vector2 levelstars;
        Vector2 overallstatsSpot;
        Vector2 overallstars;
        Vector2 ScreenRatio;
        Vector2 introvideoSpot;

        /// <summary>
        /// Handler for DiffScreen.Accepted on the first-time path. It starts the selected level
        /// with a player count of 1 whatever controllers are connected, because that path is only
        /// reached when exactly one player is counted.
        /// </summary>
        private void AfterDifficultySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, Selector, new GameScreen[] { new Engine(GameType.MAIN, SelectedLevel.LevelName, 1, 1, null) });
            ScreenManager.SoundBank.PlayCue("menu select_01");
        }

        public SinglePlayer(ScreenManager ScreenManager)
        {
            // Both transitions take one second. TransitionAlpha drives all the fades in Draw and
            // the bloom blur in Update.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            Levels = new List<Level>();
            // Builds one Level per saved LevelInfo. An empty LevelInfos array makes Levels[0]
            // below throw, so at least one entry is required.
            foreach (LevelInfo c in ScreenManager.LoadSaveConfig.GameCfg.LevelInfos)
            {
                this.Levels.Add(new Level(c.MapPosition, c.LevelNumber, c.LevelName, c.LevelTitle, c.ConnectedNumbers));
            }
            SelectedLevel = Levels[0];
            // The first level is always playable, even with nothing beaten.
            Levels[0].Access = true;
            // Scale factors from the 1920x1080 reference layout to the real screen. At 1280x720
            // both factors are about 0.667, so the anchor (1504, 919) becomes about (1002.7,
            // 612.7).
            ScreenRatio = new Vector2((float)ScreenManager.ScreenWidth / 1920, (float)ScreenManager.ScreenHeight / 1080);
            levelstars = new Vector2(60f, 70f) * ScreenRatio;
            levelstatsSpot = new Vector2(1021f, 919f) * ScreenRatio;
            introvideoSpot = new Vector2(1004f, 70f) * ScreenRatio;
            controllerspots = new Vector2(90f, 919f) * ScreenRatio;
            overallstars = new Vector2(1021f, 937f)* ScreenRatio;
            overallstatsSpot = new Vector2(601f, 919f) * ScreenRatio;
            difficultybutton = new Vector2(1504f, 919f)*ScreenRatio;
            // This value is overwritten after the unlock loop and only matters if nothing else
            // changes it.
            lastaccess = 1;
            for (int i = 0; i < Levels.Count; i++)
            {
                // Map positions are stored in 1920x1080 layout units and scaled once here, so the
                // mouse hit test and drawing both work in screen pixels.
                Levels[i].MapPosition = Levels[i].MapPosition * ScreenRatio;
                // OpenCampaign treats every level as beaten, which unlocks every level linked from
                // any level.
                if (ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[i].Beaten || ScreenManager.LoadSaveConfig.GameCfg.OpenCampaign)
                {
                    Levels[i].Beaten = true;
                    if (Levels[i].ConnectedNumbers != null)
                    {
                        // ConnectedNumbers entries are used directly as zero-based indexes into
                        // Levels. Each link is added in both directions and the target gains
                        // Access. SelectedLevel moves to each target in turn, so it ends on the
                        // last link of the last beaten level. For example, if only level 0 is
                        // beaten with ConnectedNumbers {1}, the screen opens on Levels[1].
                        foreach (int j in Levels[i].ConnectedNumbers)
                        {
                            Levels[i].Connected.Add(Levels[j]);
                            Levels[j].Access = true;
                            Levels[j].Connected.Add(Levels[i]);
                            SelectedLevel = Levels[j];
                        }
                    }
                }
            }
            // Continuing that example, the index is 1 and lastaccess is 2, so LoadContent loads
            // "Menu/path-2".
            SelectedLevelIndex = Levels.IndexOf(SelectedLevel);
            lastaccess = SelectedLevelIndex + 1;
        }

        public override void HandleInput(InputState input)
        {

            // With a gamepad, player 1 is pad 0 and the co-op partner is pad 1. With the keyboard,
            // player 1 counts as always connected and the co-op partner uses pad 0.
            // Player2Connected is only written when COOP is on.
            if(ScreenManager.LoadSaveConfig.GameCfg.GamePad)
            {
                Player1Connected = input.CurrentGamePadStates[0].IsConnected;
                if(ScreenManager.LoadSaveConfig.GameCfg.COOP)
                {
                    Player2Connected = input.CurrentGamePadStates[1].IsConnected;
                }
            }
            else
            {
                Player1Connected = true;
                if(ScreenManager.LoadSaveConfig.GameCfg.COOP)
                {
                    Player2Connected = input.CurrentGamePadStates[0].IsConnected;
                }
            }

            
            // Remembers the selection at the start of the frame so a tick sound can be played when
            // it changes.
            Level backup = SelectedLevel;
            
            // Reacts only on the frame the key goes down, so holding X changes the difficulty
            // once. Difficulty cycles 1, 2, 3, then back to 1.
            if (input.CurrentKeyboardState.IsKeyDown(Keys.X) && !input.LastKeyboardState.IsKeyDown(Keys.X))
            {
                ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty += 1;
                if (ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty > 3)
                {
                    ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty = 1;
                }
            }


            // Same edge-triggered difficulty cycle for the gamepad X button. The keyboard and the
            // pad can each step it in the same frame.
            if (input.CurrentGamePadState.IsButtonDown(Buttons.X) && !input.LastGamePadState.IsButtonDown(Buttons.X))
            {
                ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty += 1;
                if (ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty > 3)
                {
                    ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty = 1;
                }
            }

            
            if (input.UsingMouse)
            {
                // The selection is cleared every frame and rebuilt from the hover test, so it is
                // non-null only while the cursor is over an unlocked level.
                if (SelectedLevel != null)
                {
                    LastSelectedLevel = SelectedLevel;
                    SelectedLevel = null;
                }

                foreach (Level C in Levels)
                {
                    // The hit radius is 30 reference pixels scaled by the horizontal ratio, about
                    // 20 pixels at 1280 wide. If several icons are in range, the last one in the
                    // list wins, and locked levels are ignored.
                    if (Vector2.Distance(C.MapPosition, ScreenManager.MousePosition) < 30 * ScreenRatio.X)
                    {
                        if (C.Beaten || C.Access)
                        {
                            SelectedLevel = C;
                        }
                    }
                    // Recomputed on every pass of the loop, so after the loop it matches the final
                    // hover result, or -1 if no level is under the cursor.
                    SelectedLevelIndex = Levels.IndexOf(SelectedLevel);
                }

                #region Button
                // The hit box uses the texture's own pixel size at the scaled anchor. Only the
                // position follows the resolution, not the size.
                Rectangle diffRect = new Rectangle((int)difficultybutton.X, (int)difficultybutton.Y, ScreenManager.gamedifficulty.Width, ScreenManager.gamedifficulty.Height);
                // Clicking the difficulty button does the same 1-to-3 cycle as the X key, with a
                // tick sound.
                if (input.IsMenuSelect(null, out Selector) && (diffRect.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y)))
                {
                    ScreenManager.SoundBank.PlayCue("menu ticks_02");
                    ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty += 1;
                    if (ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty > 3)
                    {
                        ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty = 1;
                    }
                }
                #endregion
                #region Overall Stats
                Rectangle statSpotrect = new Rectangle((int)overallstatsSpot.X, (int)overallstatsSpot.Y, ScreenManager.ingame_gamestats.Width, ScreenManager.ingame_gamestats.Height);
                if (input.IsMenuSelect(null, out Selector) && statSpotrect.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y))
                {
                    ScreenManager.SoundBank.PlayCue("menu ticks_02");
                    String statisticsString = "";
                    // BestStars counts half stars, so the total is halved for display.
                    statisticsString = statisticsString + Resources.TotalStars + ": " + overallscore / 2 + "\n\n";
                    statisticsString = statisticsString + Resources.SecretsFound_lower + ": ";
                    int secretsfound = 0;
                    int secretstotal = 0;
                    int coopcompleted = 0;
                    int nodeathscompleted = 0;
                    int noshotscompleted = 0;
                    int allenemiescompleted = 0;
                    int completed = 0;
                    // Secrets are counted across all levels. The challenge counters only include
                    // beaten levels. A LowestDeaths of 1 counts as a no-death clear, matching the
                    // level box, which shows LowestDeaths minus one.
                    foreach (LevelInfo L in ScreenManager.LoadSaveConfig.GameCfg.LevelInfos)
                    {
                        if (L.Secret1) { secretsfound++; }
                        if (L.Secret2) { secretsfound++; }
                        if (L.Secret3) { secretsfound++; }
                        if (L.Secret4) { secretsfound++; }
                        secretstotal = secretstotal + L.TotalSecrets;
                        if (L.Beaten) { completed++;
                            if (L.LowestDeaths == 1) { nodeathscompleted++; }
                            if (L.COOPBeaten) { coopcompleted++; }
                            if (L.BeatenAllEnemies) { allenemiescompleted++; }
                            if (L.BeatenNoShots) { noshotscompleted++; } }
                    }
                    statisticsString = statisticsString + secretsfound + " / " + secretstotal + "\n";
                    statisticsString = statisticsString + Resources.TotalDeaths + ": " + ScreenManager.LoadSaveConfig.GameCfg.TotalDeaths + "\n";
                    statisticsString = statisticsString + Resources.OverallEnemiesKilled + ": " + ScreenManager.LoadSaveConfig.GameCfg.TotalEnemiesKilled + "\n\n";
                    statisticsString = statisticsString + "Levels No Deaths: " + nodeathscompleted + "\n";
                    statisticsString = statisticsString + "Levels In COOP: " + coopcompleted + "\n";
                    statisticsString = statisticsString + "Levels All Enemies: " + allenemiescompleted + "\n";
                    statisticsString = statisticsString + "Levels No Shots: " + noshotscompleted + "\n";
                    MessageBoxScreen article = new MessageBoxScreen(statisticsString.ToUpper(), false, Resources.CAMPAIGNSTATISTICS);
                    ScreenManager.AddScreen(article, null);
                    // Returns right after pushing the message box, so the same click cannot also
                    // launch a level or move the selection.
                    return;
                }
                #endregion
                #region Level Stats
                Rectangle levelstatsrect = new Rectangle((int)levelstatsSpot.X, (int)levelstatsSpot.Y, ScreenManager.ingame_levelstats.Width, ScreenManager.ingame_levelstats.Height);
                // Uses LastSelectedLevel because the cursor has to leave the level icon to click
                // the stats button, which clears SelectedLevel.
                if (LastSelectedLevel != null)
                {
                    if (input.IsMenuSelect(null, out Selector) && (levelstatsrect.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y)))
                    {
                        // LevelNumber is one-based, so level 1 reads LevelInfos[0].
                        LevelInfo L = ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[LastSelectedLevel.LevelNumber - 1];
                        ScreenManager.SoundBank.PlayCue("menu ticks_02");
                        String statisticsString = "";
                        statisticsString = statisticsString + Resources.Time_lower + " (Easy): ";
                        // A best time of zero or less means no record, and the slot after the
                        // label is left blank. Seconds are formatted as a TimeSpan, so 95 shows as
                        // 00:01:35.
                        if (L.BestTime > 0)
                        { statisticsString += TimeSpan.FromSeconds(L.BestTime).ToString(); }
                        statisticsString = statisticsString + "\n" + Resources.Time_lower + " (Medium): ";
                        if (L.BestTime2 > 0)
                        { statisticsString += TimeSpan.FromSeconds(L.BestTime2).ToString(); }
                        statisticsString = statisticsString + "\n" + Resources.Time_lower + " (Hard): ";
                        if(L.BestTime3 > 0)
                        { statisticsString += TimeSpan.FromSeconds(L.BestTime3).ToString(); }
                        statisticsString = statisticsString + "\n" + Resources.SecretsFound_lower + ": ";
                        int numbersecrets = 0;
                        if (L.Secret1) { numbersecrets++; }
                        if (L.Secret2) { numbersecrets++; }
                        if (L.Secret3) { numbersecrets++; }
                        if (L.Secret4) { numbersecrets++; }
                        statisticsString += numbersecrets;
                        statisticsString = statisticsString + " / " + L.TotalSecrets;
                        statisticsString = statisticsString + "\n" + Resources.LowestDeaths + ": ";
                        // The stored value is deaths plus one, with zero meaning no record. A
                        // stored 1 shows 0 deaths, and a stored 0 shows nothing.
                        if (L.LowestDeaths > 0)
                        { statisticsString += L.LowestDeaths - 1; }
                        MessageBoxScreen article = new MessageBoxScreen(statisticsString.ToUpper(), false, L.LevelTitle);
                        ScreenManager.AddScreen(article, null);
                        return;
                    }
                }
                #endregion
                // The results are discarded, so the arrow keys do not move the selection while the
                // mouse is in use.
                input.IsMenuRight(null);
                input.IsMenuLeft(null);
            }
            else
            {
                // When input switches away from the mouse, the last hovered level becomes the
                // selection again so the keys have a starting point.
                if (SelectedLevel == null)
                {
                    SelectedLevel = LastSelectedLevel;
                    LastSelectedLevel = null;
                }

                // Steps one index to the right only if that neighbour is beaten or unlocked. A
                // locked neighbour blocks movement rather than being skipped. SelectedLevelIndex
                // can be -1 here after mouse use, and then the first step lands on index 0.
                if (input.IsMenuRight(null) && SelectedLevelIndex < Levels.Count - 1)
                {
                    if (Levels[SelectedLevelIndex + 1].Beaten || Levels[SelectedLevelIndex+1].Access)
                    {
                        SelectedLevelIndex++;
                        SelectedLevel = Levels[SelectedLevelIndex];
                    }
                }
                if (input.IsMenuLeft(null) && SelectedLevelIndex > 0)
                {
                    if (Levels[SelectedLevelIndex - 1].Beaten || Levels[SelectedLevelIndex-1].Access)
                    {
                        SelectedLevelIndex--;
                        SelectedLevel = Levels[SelectedLevelIndex];
                    }
                }
            }
            
            if (SelectedLevel != null)
            {
                // In mouse mode this only fires while a level is under the cursor, because
                // SelectedLevel is null otherwise.
                if (input.IsMenuSelect(null, out Selector))
                {
                    // With gamepad input, player 1 must have pad 0 connected. In keyboard mode the
                    // flag is always true, so this check never blocks.
                    if (!Player1Connected)
                    {
                        MessageBoxScreen confirmation = new MessageBoxScreen("Gamepad not connected - connect a Xbox controller or turn off gamepad in options menu", false);
                        ScreenManager.AddScreen(confirmation, null);
                        return;
                    }
                    // In demo mode, levels numbered above 4 are refused with a message, and the
                    // return keeps the level from launching.
                    if (SelectedLevel.LevelNumber >4 && ScreenManager.LoadSaveConfig.GameCfg.Demomode) { MessageBoxScreen noaccess = new MessageBoxScreen("Not available in demo", false); ScreenManager.AddScreen(noaccess, null); return; }
                    int slidew1 = 0;
                    int slidew2 = 0;
                    int slidew3 = 0;
                    // Clears slides 2 and 3 first so a level with fewer slides does not reuse
                    // rectangles left over from an earlier launch.
                    ScreenManager.intro_slide2 = ScreenManager.intro_slide3 = Rectangle.Empty;
                    // Each known level name picks its intro texture, the objective text and up to
                    // three slide widths. A width left at 0 means that slide is not used. A name
                    // not listed here keeps whatever intro and objective ScreenManager already
                    // held.
                    if (SelectedLevel.LevelName == "CrashSite")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro1;
                        slidew1 = 343;
                        slidew2 = 312;
                        slidew3 = 311;
                        ScreenManager.levelobjective = Resources.Intro1;
                    }
                    else if (SelectedLevel.LevelName == "Abduction")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro2;
                        slidew1 = 302;
                        slidew2 = 377;
                        slidew3 = 289;
                        ScreenManager.levelobjective = Resources.Intro2;
                    }
                    else if (SelectedLevel.LevelName == "Warren")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro3;
                        slidew1 = 968;
                        ScreenManager.levelobjective = Resources.Intro3;
                    }
                    else if (SelectedLevel.LevelName == "Interference")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro4;
                        slidew1 = 272;
                        slidew2 = 280;
                        slidew3 = 415;
                        ScreenManager.levelobjective = Resources.Intro4;
                    }
                    else if (SelectedLevel.LevelName == "Chasm")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro5;
                        slidew1 = 495;
                        slidew2 = 235;
                        slidew3 = 237;
                        ScreenManager.levelobjective = Resources.Intro5;
                    }
                    else if (SelectedLevel.LevelName == "Hunt")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro6;
                        slidew1 = 391;
                        slidew2 = 268;
                        slidew3 = 307;
                        ScreenManager.levelobjective = Resources.Intro6;
                    }
                    else if (SelectedLevel.LevelName == "Ruins")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro7;
                        slidew1 = 968;
                        ScreenManager.levelobjective = Resources.Intro7;
                    }
                    else if (SelectedLevel.LevelName == "Surfacing")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro8;
                        slidew1 = 962;
                        ScreenManager.levelobjective = Resources.Intro8;
                    }
                    else if (SelectedLevel.LevelName == "Highlands")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro9;
                        slidew1 = 663;
                        slidew2 = 303;
                        ScreenManager.levelobjective = Resources.Intro9;
                    }
                    else if (SelectedLevel.LevelName == "Crater")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro10;
                        slidew1 = 261;
                        slidew2 = 302;
                        slidew3 = 405;
                        ScreenManager.levelobjective = Resources.Intro10;
                    }
                    else if (SelectedLevel.LevelName == "Mountains")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro11;
                        slidew1 = 236;
                        slidew2 = 241;
                        slidew3 = 495;
                        ScreenManager.levelobjective = Resources.Intro11;
                    }
                    else if (SelectedLevel.LevelName == "Dues")
                    {
                        ScreenManager.currentIntro = ScreenManager.intro12;
                        slidew1 = 313;
                        slidew2 = 178;
                        slidew3 = 476;
                        ScreenManager.levelobjective = Resources.Intro12;
                    }
                    // Ratio against a 1280x720 layout, used for the objective position and the
                    // intro slide rectangles.
                    Vector2 ScreenRatio384 = new Vector2((float)ScreenManager.ScreenWidth / 1280, (float)ScreenManager.ScreenHeight / 720);
                    ScreenManager.levelobjective = ScreenManager.levelobjective.ToUpper();
                    // Right-aligns the objective: the anchor is the right edge, and the measured
                    // text width in pixels is subtracted from it.
                    ScreenManager.levelobjective_spot = new Vector2(1235, 95) * ScreenRatio384;
                    ScreenManager.levelobjective_spot.X = ScreenManager.levelobjective_spot.X - ScreenManager.menufont_large.MeasureString(ScreenManager.levelobjective).X;
                    // Widths are multiplied by 1.275 and truncated. For CrashSite: 343 becomes
                    // 437, 312 becomes 397 and 311 becomes 396.
                    slidew1 = (int)((float)slidew1 * 1.275f);
                    slidew2 = (int)((float)slidew2 * 1.275f);
                    slidew3 = (int)((float)slidew3 * 1.275f);
                    int SlidesXBegin = 24;
                    // Slides sit side by side from x = 24, at y = 142 and 436 tall. For CrashSite,
                    // slide 2 starts at 461. Slide 3 starts at 24 + 437 + 397 - 2 = 856,
                    // overlapping slide 2 by two pixels.
                    ScreenManager.intro_slide1 = new Rectangle(SlidesXBegin, 142, slidew1, 436);
                    if (slidew2 != 0)
                    {
                        ScreenManager.intro_slide2 = new Rectangle(SlidesXBegin + slidew1, 142, slidew2, 436);
                    }
                    if (slidew3 != 0)
                    {
                        ScreenManager.intro_slide3 = new Rectangle(SlidesXBegin + slidew1 + slidew2 - 2, 142, slidew3, 436);
                    }
                    // Every slide is scaled by the 1280x720 ratio, and one pixel is added to each
                    // width to cover the gap left by truncation. At 1920x1080, CrashSite slide 1
                    // becomes x 36, y 213, width 656, height 654. Slides left empty scale to zero
                    // size apart from that one-pixel width.
                    ScreenManager.intro_slide1.X = (int)(ScreenManager.intro_slide1.X * ScreenRatio384.X);
                    ScreenManager.intro_slide1.Y = (int)(ScreenManager.intro_slide1.Y * ScreenRatio384.Y);
                    ScreenManager.intro_slide1.Height = (int)(ScreenManager.intro_slide1.Height * ScreenRatio384.Y);
                    ScreenManager.intro_slide1.Width = (int)(ScreenManager.intro_slide1.Width * ScreenRatio384.X) + 1;
                    ScreenManager.intro_slide2.X = (int)(ScreenManager.intro_slide2.X * ScreenRatio384.X);
                    ScreenManager.intro_slide2.Y = (int)(ScreenManager.intro_slide2.Y * ScreenRatio384.Y);
                    ScreenManager.intro_slide2.Height = (int)(ScreenManager.intro_slide2.Height * ScreenRatio384.Y);
                    ScreenManager.intro_slide2.Width = (int)(ScreenManager.intro_slide2.Width * ScreenRatio384.X) + 1;
                    ScreenManager.intro_slide3.X = (int)(ScreenManager.intro_slide3.X * ScreenRatio384.X);
                    ScreenManager.intro_slide3.Y = (int)(ScreenManager.intro_slide3.Y * ScreenRatio384.Y);
                    ScreenManager.intro_slide3.Height = (int)(ScreenManager.intro_slide3.Height * ScreenRatio384.Y);
                    ScreenManager.intro_slide3.Width = (int)(ScreenManager.intro_slide3.Width * ScreenRatio384.X) + 1;

                    // Counts connected players, so 2 only when co-op is on and the second device
                    // is connected.
                    int numberplayers = 0;
                    if (Player1Connected) { numberplayers++; }
                    if (Player2Connected) { numberplayers++; }

                    // On a first run, a single player starting CrashSite is sent to the difficulty
                    // screen first. The level then starts from AfterDifficultySelected when that
                    // screen accepts.
                    if (SelectedLevel.LevelName == "CrashSite" && numberplayers == 1 && ScreenManager.LoadSaveConfig.GameCfg.FirstTime)
                    {
                        DiffScreen neweeightscreen1 = new DiffScreen();
                        neweeightscreen1.Accepted += AfterDifficultySelected;
                        ScreenManager.AddScreen(neweeightscreen1, ControllingPlayer);
                    }
                    else
                    {
                        LoadingScreen.Load(ScreenManager, true, Selector, new GameScreen[] { new Engine(GameType.MAIN, SelectedLevel.LevelName, 1, numberplayers, null) });
                        ScreenManager.SoundBank.PlayCue("menu select_01");
                    }
                }
            }

            // Ticks whenever the selection moved to a different non-null level this frame, whether
            // by mouse hover or by key.
            if (backup != SelectedLevel && SelectedLevel != null)
            { ScreenManager.MenuTick(); }
            // Cancel closes this screen and loads the background and main menu screens in its
            // place.
            if (input.IsMenuCancel(null, out Selector))
            {
                this.ExitScreen();
                ScreenManager.SoundBank.PlayCue("menu fades_01-01");
                LoadingScreen.Load(ScreenManager, false, null, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen(ScreenManager) });
                return;
            }
                
                
            
        }

        public override void LoadContent()
        {
            PresentationParameters pp = ScreenManager.GraphicsDevice.PresentationParameters;
            // The target matches the back buffer size and multisampling, so the bloom pass can use
            // it full-screen.
            fullbrightTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

            // Back buffers under 1500 pixels wide get smaller fonts and a 2-pixel line. Wider ones
            // get larger fonts and a 5-pixel line.
            if (pp.BackBufferWidth < 1500)
            {
                smallinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin14");
                levelinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin18");
                leveltitlefont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin22");
                LevelLine = new LineBrush(2, new Color(new Vector4(255, 255, 255, 1)));
            }
            else
            {
                smallinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin16");
                levelinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin22");
                leveltitlefont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin28");
                LevelLine = new LineBrush(5, new Color(new Vector4(255, 255, 255, 1)));
            }
            LevelLine.Load(ScreenManager.GraphicsDevice);
            // Approximates text width as the width of "a" times the name length. DrawFullBright
            // uses it to center the label over the icon.
            foreach (Level c in Levels)
            {
                c.textwidth = ScreenManager.Font.MeasureString("a").X*c.LevelName.Length;
            }
            level = ScreenManager.ContentManager.Load<Texture2D>("Menu/levelicon");
            // Depends on lastaccess, which the constructor sets before LoadContent runs.
            path = ScreenManager.ContentManager.Load<Texture2D>("Menu/path-" + lastaccess);
        }

        /// <summary>
        /// Draws the elements that should glow (level icons, titles, stars, buttons, controller
        /// icons and the cursor) into fullbrightTarget on a transparent background. It restores the
        /// back buffer at the end, and Draw must call it before drawing the background.
        /// </summary>
        public void DrawFullBright(GameTime gameTime)
        {
            byte fade = TransitionAlpha;
            ScreenManager.GraphicsDevice.SetRenderTarget(0, fullbrightTarget);
            ScreenManager.GraphicsDevice.Clear(Color.TransparentBlack);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            foreach (Level c in Levels)
            {
                // Only the selected level pulses. The sine plus one runs from 0 to 2, so the scale
                // runs from 1.0 to 1.16, about twice every 2.1 seconds. Other levels keep the
                // scale they last had.
                if(c == SelectedLevel) 
                {
                    float number = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 3) + 1;
                    c.scale = 1 + (number * 0.08f);
                }
                
                // Icons and titles use the smaller of the level's own alpha and the screen fade.
                // Only the selected and last selected levels fade in, so the rest draw nearly or
                // fully transparent.
                ScreenManager.SpriteBatch.Draw(level, c.MapPosition, null, new Color(Color.White, Math.Min((byte)c.alpha, fade)), 0.0f, new Vector2(level.Width / 2, level.Height / 2), c.scale, SpriteEffects.None, 0.0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, c.Title, c.MapPosition + new Vector2(-c.textwidth / 2, -100), new Color(Color.White, Math.Min((byte)c.alpha, fade)), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
               // Every level with stars draws its row at the same levelstars anchor with its own
               // alpha. In practice, the visible row is the one belonging to the level being faded
               // in.
               if (ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[c.LevelNumber-1].BestStars > 0) 
               { 
                   // Ten slots, with BestStars in half-star units. For BestStars 7: 3.5 gives full
                   // stars in slots 0 to 2, a half star in slot 3 drawn over an empty star, and
                   // empty stars in slots 4 to 9.
                   float totalnumberstars = (float)(ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[c.LevelNumber - 1].BestStars) / 2;
                   int starcounter = 0;
                   for (starcounter = 0; starcounter < Math.Floor(totalnumberstars); starcounter++)
                   {
                       ScreenManager.SpriteBatch.Draw(ScreenManager.star, levelstars + new Vector2(ScreenManager.star.Width * (starcounter), 0), null, new Color(Color.White, Math.Min((byte)c.alpha, fade)), 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
                   }
                   if (totalnumberstars > starcounter)
                   {
                       if(starcounter<10)
                       {
                           ScreenManager.SpriteBatch.Draw(ScreenManager.star_empty, levelstars + new Vector2(ScreenManager.star.Width * starcounter, 0), null, new Color(Color.White, Math.Min((byte)c.alpha, fade)), 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
                       }
                       ScreenManager.SpriteBatch.Draw(ScreenManager.star_half, levelstars + new Vector2(ScreenManager.star.Width * starcounter, 0), null, new Color(Color.White, Math.Min((byte)c.alpha, fade)), 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
                       starcounter++;
                   }
                   // Fills the remaining slots up to 10 with empty stars, using starcounter for
                   // the position.
                   for (int i = starcounter; i < 10; i++)
                   {
                       ScreenManager.SpriteBatch.Draw(ScreenManager.star_empty, levelstars + new Vector2(ScreenManager.star.Width * starcounter, 0), null, new Color(Color.White, Math.Min((byte)c.alpha, fade)), 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
                       starcounter++;
                   }
                   // The level stats button only shows for levels that have stars, with that
                   // level's alpha.
                   ScreenManager.SpriteBatch.Draw(ScreenManager.ingame_levelstats, levelstatsSpot, new Color(Color.White, Math.Min((byte)c.alpha, fade)));


               }
            }
            // One pip is always drawn, and a second and third are added for difficulty 2 and 3.
            // The offsets are fixed pixels that are not scaled by ScreenRatio.
            ScreenManager.SpriteBatch.Draw(ScreenManager.gamedifficulty, difficultybutton, new Color(Color.White, fade));
            ScreenManager.SpriteBatch.Draw(ScreenManager.ingame_pip, difficultybutton + new Vector2(170,13), new Color(Color.White, fade));
            if (ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty > 1)
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.ingame_pip, difficultybutton + new Vector2(182, 13), new Color(Color.White, fade));
            }
            if (ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty > 2)
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.ingame_pip, difficultybutton + new Vector2(194, 13), new Color(Color.White, fade));
            }
            ScreenManager.SpriteBatch.Draw(ScreenManager.ingame_gamestats, overallstatsSpot, new Color(Color.White, fade));
            // With a gamepad, player 1 shows controller1 or the disconnected icon. The co-op slot
            // sits 90 pixels to the right. With the keyboard, player 1 shows the keyboard icon and
            // the co-op partner on pad 0 uses the controller1 icon.
            if(ScreenManager.LoadSaveConfig.GameCfg.GamePad)
            {
                if (Player1Connected)
                {
                    ScreenManager.SpriteBatch.Draw(ScreenManager.controller1, controllerspots, new Color(Color.White, fade));
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(ScreenManager.controller0, controllerspots, new Color(Color.White, fade));
                }
                if(ScreenManager.LoadSaveConfig.GameCfg.COOP)
                {
                    if (Player2Connected)
                    {
                        ScreenManager.SpriteBatch.Draw(ScreenManager.controller2, controllerspots+new Vector2(90,0), new Color(Color.White, fade));
                    }
                    else
                    {
                        ScreenManager.SpriteBatch.Draw(ScreenManager.controller0, controllerspots + new Vector2(90, 0), new Color(Color.White, fade));
                    }
                }
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.controllerkeyboard, controllerspots, new Color(Color.White, fade));
                if(ScreenManager.LoadSaveConfig.GameCfg.COOP)
                {
                    if (Player2Connected)
                    {
                        ScreenManager.SpriteBatch.Draw(ScreenManager.controller1, controllerspots+new Vector2(90,0), new Color(Color.White, fade));
                    }
                    else
                    {
                        ScreenManager.SpriteBatch.Draw(ScreenManager.controller0, controllerspots + new Vector2(90, 0), new Color(Color.White, fade));
                    }
                }
                
            }
            // A mouse position of (0, 0) is treated as no cursor to draw.
            if (ScreenManager.MousePosition != Vector2.Zero)
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.mousecursor, ScreenManager.MousePosition - new Vector2(ScreenManager.mousecursor.Width / 2, ScreenManager.mousecursor.Height / 2), new Color(Color.White, TransitionAlpha));
            }
            ScreenManager.SpriteBatch.End();
            // Switches rendering back to the back buffer so Draw's later calls reach the screen.
            ScreenManager.GraphicsDevice.SetRenderTarget(0, (RenderTarget2D)null);
        }

        public override void Draw(GameTime gameTime)
        {
            // The glow layer is rendered first, so the later clear and background drawing on the
            // back buffer are not affected by the render-target switch.
            DrawFullBright(gameTime);
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
            // Wrap addressing makes the star texture tile. Offsetting the source rectangle by
            // StarsOffset, which Update advances each frame, scrolls the tiled stars.
            ScreenManager.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            ScreenManager.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            Rectangle destinationrect = new Rectangle((int)ScreenManager.StarsOffset.X, (int)ScreenManager.StarsOffset.Y, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight);
            // The layers are drawn additively in order: stars, map background, unlocked path and
            // frame, all faded by TransitionAlpha.
            ScreenManager.SpriteBatch.Draw(ScreenManager.SPstarbackground, new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2), destinationrect, new Color(Color.White, TransitionAlpha), 0.0f, new Vector2(ScreenManager.ScreenWidth/2,ScreenManager.ScreenHeight/2), 1.0f, SpriteEffects.None, 0.0f);
            ScreenManager.SpriteBatch.Draw(ScreenManager.SPbackground, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.Draw(path, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.Draw(ScreenManager.box, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.End();
            // The bloom pass reads the glow layer, and its final target is added on top of the
            // background at full screen size.
            ScreenManager.Bloom.DrawFullbright(gameTime, fullbrightTarget.GetTexture());
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            ScreenManager.SpriteBatch.Draw(ScreenManager.Bloom.finalTarget.GetTexture(), new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), Color.White);
            ScreenManager.SpriteBatch.End();
            
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The blur falls as the screen fades in. At alpha 255 the integer division gives 0, so
            // the blur is 1. At alpha 0 it is 256, and at alpha 127 it is 2 + 1 = 3.
            ScreenManager.Bloom.settings2.BlurAmount = 255/(TransitionAlpha+1)+1;

            foreach (Level c in Levels)
            {

                // The selected and last selected levels gain 15 alpha per update and the others
                // lose 15. From 0, alpha reaches exactly 255 after 17 updates, which stops the
                // increase.
                if (SelectedLevel == c || LastSelectedLevel == c)
                {
                    if (c.alpha < 255)
                    {
                        c.alpha = c.alpha + 15;
                    }
                }
                else if (c.alpha > 0)
                {
                    c.alpha = c.alpha - 15;
                }
            }

            // Drifts the star background by half a pixel right and 0.3 down per update, which Draw
            // turns into scrolling.
            ScreenManager.StarsOffset = ScreenManager.StarsOffset +  new Vector2(0.5f, 0.3f);

            // Recounted every update, so the stats box always reflects the current save data.
            overallscore = 0;
            for(int i = 0; i < ScreenManager.LoadSaveConfig.GameCfg.LevelInfos.Length; i ++)
            {
                overallscore = overallscore + (float)ScreenManager.LoadSaveConfig.GameCfg.LevelInfos[i].BestStars;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion
    }
}
