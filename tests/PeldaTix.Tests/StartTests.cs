using System.IO;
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
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<MessageBoxScreen>() != null, what: "skip question");
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                Assert.Empty(game.Logs());
            }
        }

        [Fact]
        public void ExitAskedFromTheMainMenuSavesTheConfigAndQuits()
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) => { c.DeveloperMode = true; c.TotalDeaths = 7; }))
            {
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<ExitScreen>() != null, what: "exit question");
                game.Press(Keys.Left);
                game.Press(Keys.Enter);
                game.Tick(5);
                GameConfig saved = GameHarness.ReadConfig("Config.xfg");
                Assert.Equal(7, saved.TotalDeaths);
                Assert.True(saved.DeveloperMode);
                Assert.Equal(game.Screens.LoadSaveConfig.GameCfg.LevelInfos.Length, saved.LevelInfos.Length);
            }
        }
    }
}
