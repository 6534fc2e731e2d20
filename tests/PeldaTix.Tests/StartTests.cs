/*
 * Drives the game through a harness to check start-up: the logo leads to the intro video, then to
 * the main menu. Exiting from the menu should also write the config file and set the game's exit
 * flag.
 */
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PeldaTix.NewMenu;
using Xunit;

namespace PeldaTix.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartGoesFromTheLogoThroughTheIntroToTheMainMenu()
        {
            using (GameHarness game = new GameHarness())
            {
                Assert.NotNull(game.Top<LogoScreen>());
                game.TickUntil(() => game.Top<PlayVideo>() != null, what: "intro video");
                game.SkipVideo();
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                // The whole start-up must produce no log entries.
                Assert.Empty(game.Logs());
            }
        }

        [Fact]
        public void ExitAskedFromTheMainMenuSavesTheConfigAndQuits()
        {
            using (GameHarness game = new GameHarness())
            {
                game.TickUntil(() => game.Top<PlayVideo>() != null, what: "intro video");
                game.SkipVideo();
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<ExitScreen>() != null, what: "exit question");
                // The value 7 marks this in-memory config, so the file read back later shows it
                // was the one saved.
                game.Screens.LoadSaveConfig.GameCfg.TotalDeaths = 7;
                // The file must not exist yet, so finding it later proves this exit wrote it.
                Assert.False(File.Exists(Path.Combine("Content", "Config.xfg")), "config saved before Exit");
                game.Press(Keys.Left);
                game.Press(Keys.Enter);
                Assert.Equal(7, GameHarness.ReadConfig("Config.xfg").TotalDeaths);
                // The flag is a non-public field of the framework's Game, so it is read by
                // reflection.
                Assert.True((bool)typeof(Game).GetField("exitRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(game.Game), "the game was not told to exit");
            }
        }
    }
}
