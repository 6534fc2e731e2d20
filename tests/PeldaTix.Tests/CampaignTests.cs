/*
 * Plays the single-player campaign through a GameHarness: the map opened from the main menu, the
 * gates that refuse a level, a first full run of CrashSite with its save and stats, the pause
 * menu, the credits after the last level, the star scoring and the end portal. Each test first
 * sets the config through the harness's GameConfig callback, then drives menus with key presses or
 * a held keyboard state and waits for screens with TickUntil. Several tests skip play by setting
 * fields of the running CapsizedGame and calling CompletedLevel directly. OpenMap, StartLevel and
 * StartedOrRefused are the menu paths the tests share.
 */
using System;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Capsized;
using PeldaTix.NewMenu;
using PeldaTix.Properties;
using Xunit;

namespace PeldaTix.Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// Row one: with none beaten, Right still starts CrashSite. Row two: with two beaten, Left
        /// lands on Abduction. Row three: with gamepad on and no pad connected, the level is
        /// refused. Row four: demo mode refuses the level that Left reaches on the open campaign.
        /// </summary>
        [Theory]
        [InlineData(0, false, false, false, Keys.Right, "CrashSite")]
        [InlineData(2, false, false, false, Keys.Left, "Abduction")]
        [InlineData(0, false, true, false, Keys.Right, "Gamepad not connected - connect a Xbox controller or turn off gamepad in options menu")]
        [InlineData(0, true, false, true, Keys.Left, "Not available in demo")]
        public void TheMapOpensALevelOnlyWhenTheOneBeforeIsBeaten(int beaten, bool open, bool gamepad, bool demo, Keys key, string started)
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) =>
            {
                c.FirstTime = false;
                c.OpenCampaign = open;
                c.GamePad = gamepad;
                c.Demomode = demo;
                // LevelInfos entries 0 to beaten - 1 are marked beaten, in campaign order.
                for (int i = 0; i < beaten; i++)
                    c.LevelInfos[i].Beaten = true;
            }))
            {
                OpenMap(game);
                game.Press(key);
                game.Press(Keys.Enter);
                Assert.Equal(started, StartedOrRefused(game));
            }
        }

        [Fact]
        public void FinishingCrashSiteOnTheFirstRunSavesItPushesTheStatsAndOpensAbduction()
        {
            // Stats are cleared first, so the TotalStars and LevelsBeaten checks see only what
            // this run pushes.
            SteamClient.Client.Stats.Clear();
            using (GameHarness game = new GameHarness())
            {
                game.TickUntil(() => game.Top<PlayVideo>() != null, what: "intro video");
                game.SkipVideo();
                OpenMap(game);
                game.Press(Keys.Enter);
                // On this first run, choosing the level asks for the difficulty; Right then Enter
                // answers it.
                game.TickUntil(() => game.Top<DiffScreen>() != null, what: "difficulty question");
                game.Press(Keys.Right);
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<Engine>() != null, what: "level loaded");
                // After loading and before Begin, the objective shown is the first intro text in
                // capitals.
                Assert.Equal(Resources.Intro1.ToUpper(), game.Screens.levelobjective);
                game.Begin();
                // D stays held until it is cleared, and walking right reaches the portal.
                Keyboard.SetState(new KeyboardState(Keys.D));
                game.TickUntil(() => game.Top<LevelComplete>() != null, 2000, "level complete at the portal");
                // The empty state releases D before the menu presses that follow.
                Keyboard.SetState(new KeyboardState());
                game.TickUntil(() => System.IO.File.Exists(System.IO.Path.Combine("Content", "Config.xfg")), what: "config saved");

                LevelInfo saved = GameHarness.ReadConfig("Config.xfg").LevelInfos[0];
                Assert.True(saved.Beaten);
                // Only BestTime3 receives the run's time, which must be under 60.
                Assert.True(saved.BestTime3 > 0 && saved.BestTime3 < 60 && saved.BestTime == 0);
                // BestStars counts half stars: the saved 20 is the 10 that the TotalStars stat
                // gets.
                Assert.Equal(20, saved.BestStars);
                Assert.False(GameHarness.ReadConfig("Config.xfg").FirstTime);
                Assert.Equal(10, SteamClient.Client.GetStat("TotalStars"));
                Assert.Equal(1, SteamClient.Client.GetStat("LevelsBeaten"));

                // Enter, two ticks, Enter leaves the level-complete screens for the map; Enter on
                // the map must then start Abduction, which beating CrashSite has opened.
                game.Press(Keys.Enter);
                game.Tick(2);
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<SinglePlayer>() != null, what: "map after the level");
                game.Tick(30);
                game.Press(Keys.Enter);
                Assert.Equal("Abduction", StartedOrRefused(game));
                Assert.Empty(game.Logs());
            }
        }

        [Fact]
        public void PauseShowsTheRunAndRestartsOrLeavesForTheMainMenu()
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) => c.FirstTime = false))
            {
                OpenMap(game);
                game.Press(Keys.Enter);
                Engine first = game.Begin();
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<PauseMenuScreen>() != null, what: "pause menu");
                // Only the start and the end of gameInfo are checked, because the current time
                // between them changes as ticks pass.
                Assert.StartsWith("1: CRASHSITE\n\n" + Resources.CURRENTTIME, game.Top<PauseMenuScreen>().gameInfo);
                Assert.EndsWith(Resources.SECRETSFOUND + ": 0/1\n" + Resources.DEATHS + ": 0\n" + Resources.Difficulty + ": " + Resources.MEDIUM, game.Top<PauseMenuScreen>().gameInfo);
                // One Down then Enter picks the restart entry, and a level begins again.
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                game.Begin(first);
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<PauseMenuScreen>() != null, what: "pause menu");
                // Three Downs from the top reach the entry that asks whether to exit.
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<ExitScreen>() != null, what: "exit question");
                // Left then Enter answers the exit question with the choice that leads to the main
                // menu.
                game.Press(Keys.Left);
                game.Press(Keys.Enter);
                // The Engine must also be gone from the screens, not merely covered by the menu.
                game.TickUntil(() => game.Top<MainMenuScreen>() != null && game.Top<Engine>() == null, what: "main menu");
                Assert.Empty(game.Logs());
            }
        }

        [Fact]
        public void FinishingTheLastLevelShowsTheCreditsThenTheMap()
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) => { c.FirstTime = false; c.OpenCampaign = true; }))
            {
                CapsizedGame level = StartLevel(game, 12);
                // CompletedLevel ends level 12 at once, without play.
                level.CompletedLevel();
                game.TickUntil(() => game.Top<LevelComplete>() != null, what: "level complete");
                // LevelInfos[11] is level 12's entry; the wait rereads the saved file until it
                // shows that level beaten.
                game.TickUntil(() => GameHarness.ReadConfig("Config.xfg").LevelInfos[11].Beaten, what: "config saved");
                game.Press(Keys.Enter);
                game.Tick(2);
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<PlayVideo>() != null, what: "credits");
                game.SkipVideo();
                game.TickUntil(() => game.Top<SinglePlayer>() != null, what: "map after the credits");
                Assert.Empty(game.Logs());
            }
        }

        [Theory]
        // level, seconds, deaths, secrets, difficulty, best stars before -> best stars after (half stars)
        [InlineData(1, 30, 0, 1, 3, 0, 21)]
        [InlineData(4, 300, 3, 0, 1, 0, 11)]
        [InlineData(7, 1200, 0, 0, 2, 0, 8)]
        [InlineData(1, 30, 0, 0, 3, 25, 25)]
        public void TheStarsWeighTheTimeAgainstTheLevelsParThenSecretsDeathsAndDifficulty(int number, int seconds, int deaths, int secrets, int difficulty, int before, int after)
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) =>
            {
                c.FirstTime = false;
                c.OpenCampaign = true;
                c.GameDifficulty = difficulty;
                c.LevelInfos[number - 1].BestStars = before;
            }))
            {
                CapsizedGame level = StartLevel(game, number);
                // The run's time, deaths and secrets are set directly, then CompletedLevel scores
                // them.
                level.gametime = TimeSpan.FromSeconds(seconds);
                level.PlayerDeaths = deaths;
                level.SecretsFound = secrets;
                level.CompletedLevel();
                // Read from the config in memory, so no wait for the save is needed. Row four: a
                // run worth less than row one's 21 leaves a best of 25 unchanged.
                Assert.Equal(after, game.Screens.LoadSaveConfig.GameCfg.LevelInfos[number - 1].BestStars);
            }
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(3, true)]
        [InlineData(5, false)]
        public void ThePortalEndsOnlyTheLevelsThatEndThere(int number, bool ends)
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) => { c.FirstTime = false; c.OpenCampaign = true; }))
            {
                CapsizedGame level = StartLevel(game, number);
                // Player one is put on the portal and given five ticks: levels 2 and 3 end there,
                // level 5 does not.
                level.Player1Ent.Body.Position = level.PortalEnt.Body.Position;
                game.Tick(5);
                Assert.Equal(ends, level.levelcomplete);
            }
        }

        /// <summary>Starts a level from the map opened by OpenCampaign (which selects the last level).</summary>
        static CapsizedGame StartLevel(GameHarness game, int number)
        {
            OpenMap(game);
            // 12 - number Lefts from the last level: 12 takes none, 1 takes eleven.
            for (int i = number; i < 12; i++)
                game.Press(Keys.Left);
            game.Press(Keys.Enter);
            return (CapsizedGame)game.Begin().Gamecode;
        }

        static void OpenMap(GameHarness game)
        {
            game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
            // Enter on the first main-menu entry opens the campaign map.
            game.Press(Keys.Enter);
            game.TickUntil(() => game.Top<SinglePlayer>() != null, what: "map");
            game.Tick(30);
        }

        /// <summary>The level the map's choice started, or the message it gave instead.</summary>
        static string StartedOrRefused(GameHarness game)
        {
            // Either a started level or a message box ends the wait.
            game.TickUntil(() => game.Top<Engine>() != null || game.Top<MessageBoxScreen>() != null, what: "level or message");
            // Message() is null when no message is shown, and then the started level's name is
            // returned.
            return game.Message() ?? game.Top<Engine>().Level;
        }
    }
}
