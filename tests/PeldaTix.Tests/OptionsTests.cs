/*
 * Checks the options menu, which is reached as the third main-menu entry: rebinding a key,
 * changing the resolution, switching the language and stepping volumes. OpenOptions and Choose
 * navigate by pressing Down a given number of times and then Enter, and each press costs two
 * frames. The persistence tests back out with Escape and then build a second Start in the same
 * current folder. That second game must pick up the config the first one wrote.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PeldaTix.NewMenu;
using Xunit;

namespace PeldaTix.Tests
{
    public class OptionsTests
    {
        /// <summary>Main menu, then Options.</summary>
        static GameHarness OpenOptions()
        {
            // Each test gets a fresh copy of Content, so changes saved by one test never reach
            // another.
            GameHarness game = new GameHarness((ref GameConfig c) => { c.DeveloperMode = true; });
            game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
            // Two downs from the first entry select the third, Options.
            Choose(game, 2);
            game.TickUntil(() => game.Top<MainOptions>() != null, what: "options");
            return game;
        }

        /// <summary>Moves the selection down and selects that entry.</summary>
        static void Choose(GameHarness game, int downs)
        {
            for (int i = 0; i < downs; i++)
                game.Press(Keys.Down);
            game.Press(Keys.Enter);
        }

        [Fact]
        public void ARebindingIsSavedOnBackAndReadByTheNextStart()
        {
            using (GameHarness game = OpenOptions())
            {
                Choose(game, 3);                                // CONTROLS
                Choose(game, 4);                                // RIGHT, waits for the key
                game.Press(Keys.L);
                // The binding changes in memory as soon as the key is pressed, before anything is
                // saved.
                Assert.Equal(Keys.L, game.Screens.LoadSaveConfig.GameCfg.Keys.Right.Key);
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<MainOptions>() != null, what: "back to options");
                // A new Start reads the config from the harness folder. Only a config written when
                // leaving the controls screen can make this pass.
                using (Start next = new Start())
                    Assert.Equal(Keys.L, next.screenManager.LoadSaveConfig.GameCfg.Keys.Right.Key);
            }
        }

        [Fact]
        public void AppliedResolutionResizesTheBackBufferAndIsTheNextStartsSize()
        {
            using (GameHarness game = OpenOptions())
            {
                Choose(game, 2);                                // VIDEO
                Choose(game, 1);                                // RESOLUTION: 1280x720 to 1280x1024
                Choose(game, 1);                                // APPLY
                // The back buffer is checked right after Apply, while the video screen is still
                // open.
                PresentationParameters buffer = game.Game.GraphicsDevice.PresentationParameters;
                Assert.Equal(1280, buffer.BackBufferWidth);
                Assert.Equal(1024, buffer.BackBufferHeight);
                game.Press(Keys.Escape);
                game.TickUntil(() => game.Top<MainOptions>() != null, what: "back to options");
                // The new game's preferred height shows that the applied resolution was stored,
                // not just set on the running device.
                using (Start next = new Start())
                    Assert.Equal(1024, next.screenManager.graphics.PreferredBackBufferHeight);
            }
        }

        [Fact]
        public void TheGameOptionsSwitchTheLanguage()
        {
            using (GameHarness game = OpenOptions())
            {
                Choose(game, 0);                                // GAME
                Choose(game, 1);                                // LANGUAGE: English to Deutsch
                Assert.Equal(1, game.Screens.LoadSaveConfig.GameCfg.LanguageSwitch);
                // The culture lives in a static, so the switch is visible right after the select,
                // with no restart.
                Assert.Equal("de", Properties.Resources.Culture.Name);
            }
        }

        /// <summary>Music starts at 0.7 and effects at 1: each select adds a tenth, past full it wraps to 0.</summary>
        [Theory]
        [InlineData(0, 3, 1.0f)]
        [InlineData(0, 4, 0f)]
        [InlineData(1, 1, 0f)]
        public void VolumeStepsByATenthAndWrapsToSilence(int entry, int selects, float volume)
        {
            // Traces per row: music 0.7 + 3 × 0.1 = 1.0; a fourth select wraps to 0; effects start
            // at 1, so one select wraps to 0.
            using (GameHarness game = OpenOptions())
            {
                Choose(game, 1);                                // SOUND
                for (int i = 0; i < entry; i++)
                    game.Press(Keys.Down);
                for (int i = 0; i < selects; i++)
                    game.Press(Keys.Enter);
                // Entry 0 is music, read from MediaPlayer.Volume; entry 1 is effects, read from
                // the screen manager. Both are compared to three decimals.
                Assert.Equal(volume, entry == 0 ? MediaPlayer.Volume : game.Screens.soundfxvolume, 3);
            }
        }
    }
}
