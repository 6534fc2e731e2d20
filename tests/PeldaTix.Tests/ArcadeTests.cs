/*
 * Drives each arcade mode end to end through a GameHarness: a test opens the main menu, picks a
 * mode in the Arcade menu with key presses, steps through the game setup and begins the level,
 * then ticks the game while steering the players until the mode ends. Input comes only from key
 * presses, a held keyboard state and gamepad states set with GamePad.SetState, so menu positions
 * are counted in Down and Up presses. Outcomes are read from the running CapsizedGame, the level
 * infos in the loaded config and the stats held by SteamClient. The star-gate theory builds its
 * own config to check when a mode or map is refused.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Capsized;
using PeldaTix.Capsized.Entities;
using PeldaTix.NewMenu;
using Xunit;

namespace PeldaTix.Tests
{
    public class ArcadeTests
    {
        /// <summary>
        /// Harness whose config has DeveloperMode and OpenCampaign set before the game starts; the
        /// star-gate theory builds its own config instead.
        /// </summary>
        static GameHarness OpenCampaign()
        {
            return new GameHarness((ref GameConfig c) => { c.DeveloperMode = true; c.OpenCampaign = true; });
        }

        /// <summary>Main menu, Arcade, Down to the mode (0 Bot Match ... 4 Duel), Enter.</summary>
        static void ChooseMode(GameHarness game, int downs)
        {
            game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
            // One Down from the first main-menu entry (the campaign, which CampaignTests opens
            // with a bare Enter) reaches Arcade.
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            // The Arcade screen must be active as well as on top, so that the following presses
            // are handled by it.
            game.TickUntil(() => game.Top<Arcade>() != null && game.Top<Arcade>().IsActive, what: "arcade menu");
            // From the tests below: 1 opens the time trial, 2 survival, 3 Armless and 4 Duel.
            for (int i = 0; i < downs; i++)
                game.Press(Keys.Down);
            game.Press(Keys.Enter);
        }

        /// <summary>In the setup: the given keys (ending on Start), then Enter.</summary>
        static void PressStart(GameHarness game, params Keys[] keys)
        {
            // Same wait as for the Arcade menu: the setup must be on top and active before any key
            // goes in.
            game.TickUntil(() => game.Top<GameSetup>() != null && game.Top<GameSetup>().IsActive, what: "setup");
            // Enter is always appended, so callers pass only the moves that leave the cursor on
            // Start.
            foreach (Keys key in keys.Concat(new[] { Keys.Enter }))
                game.Press(key);
        }

        /// <summary>Starts from the setup and begins the level once it has loaded.</summary>
        static CapsizedGame StartMatch(GameHarness game, params Keys[] keys)
        {
            PressStart(game, keys);
            // Begin gives the Engine (the pause test keeps it as one); its Gamecode is cast to
            // CapsizedGame, so any other game code would throw InvalidCastException here.
            return (CapsizedGame)game.Begin().Gamecode;
        }

        static LevelInfo Info(GameHarness game, string level)
        {
            // Level infos use the bare campaign name ("Chasm"), not the arcade level name
            // ("Oxygen_Chasm"); Single throws unless exactly one info has that name.
            return game.Screens.LoadSaveConfig.GameCfg.LevelInfos.Single(l => l.LevelName == level);
        }

        [Fact]
        public void BotMatchBotsFightToTheFragLimitThenBackToTheArcade()
        {
            using (GameHarness game = OpenCampaign())
            {
                ChooseMode(game, 0);
                // Frag limit 10 -> 15 -> 20 -> NONE -> 5; bots 3 -> 4.
                CapsizedGame code = StartMatch(game, Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter, Keys.Enter,
                    Keys.Down, Keys.Down, Keys.Enter, Keys.Down);
                Assert.Equal("DM_Warren", game.Top<Engine>().Level);
                Assert.Equal(4, code.Players.Count(p => p.BotThink));
                // waypoints records, across all ticks, whether any bot has hit a waypoint; before
                // keeps the top score as of the last tick before LevelComplete appeared.
                bool waypoints = false;
                int before = 0;
                game.TickUntil(() =>
                {
                    waypoints |= code.Players.Any(p => p.BotThink && p.AI_WaypointsHit.Count > 0);
                    // This returns before before is updated, so once LevelComplete is on top,
                    // before still holds the top score of the previous tick.
                    if (game.Top<LevelComplete>() != null) return true;
                    before = code.Players.Max(p => p.Score);
                    return false;
                }, 4000, "frag limit");
                Assert.True(waypoints, "no bot reached a waypoint");
                // One blast can take two frags in a step, so the limit is met in the step that ends it.
                Assert.True(before < 5 && code.Players.Max(p => p.Score) >= 5, "ended at " + before);
                // Enter is pressed on every tick, which steps past each screen that follows the
                // level until the Arcade menu is on top again.
                game.TickUntil(() => { game.Press(Keys.Enter); return game.Top<Arcade>() != null; }, 1000, "arcade menu");
            }
        }

        [Fact]
        public void TimeTrialOxygenDrainsAndTheLastCrateEndsItWithTheTime()
        {
            using (GameHarness game = OpenCampaign())
            {
                ChooseMode(game, 1);
                // The keys before the Enter that PressStart adds set the option read below as
                // Config.Hook, then leave the cursor on Start.
                CapsizedGame code = StartMatch(game, Keys.Down, Keys.Enter, Keys.Down);
                Assert.Equal("Oxygen_Chasm", game.Top<Engine>().Level);
                Assert.True(game.Top<Engine>().Config.Hook, "no hook not set");
                // No key is down, so the player does not walk; health falling below 100 in these
                // seventy ticks is taken as the oxygen drain.
                game.Tick(70);
                Assert.True(code.Player1Ent.health < 100, "no oxygen drain");
                // D stays held for the rest of the level, because the keyboard state lasts until a
                // window key event; walking right reaches all three crates.
                Keyboard.SetState(new KeyboardState(Keys.D));
                game.TickUntil(() => game.Top<LevelComplete>() != null, 1500, "every crate");
                Assert.Equal(3, code.supplycratesGot);
                // The cast drops any fraction of TimeTrialTime, and that whole number is what the
                // pushed stat must equal.
                int time = (int)Info(game, "Chasm").TimeTrialTime;
                Assert.True(time > 0, "time not recorded");
                // The complete screen saves once it has faded in, and the save pushes the stats.
                game.TickUntil(() => game.Top<LevelComplete>().TransitionAlpha > 250, what: "complete screen");
                game.Tick(2);
                // The stat for this level is named TrialChasm.
                Assert.Equal(time, SteamClient.Client.GetStat("TrialChasm"));
            }
        }

        [Fact]
        public void SurvivalSpawnsTheChosenEnemiesAndADeathRecordsTheScore()
        {
            using (GameHarness game = OpenCampaign())
            {
                ChooseMode(game, 2);
                // Speed MEDIUM -> HARD; enemies ALL -> FLOATERS -> TRIBALS.
                CapsizedGame code = StartMatch(game, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Enter, Keys.Down);
                Assert.Equal("Survival_Interference", game.Top<Engine>().Level);
                Player player = code.Player1Ent;
                // frame drives the firing pattern: frame % 10 < 5 holds fire for five ticks of
                // every ten, and frame % 60 < 50 holds the charge for fifty ticks of every sixty.
                int frame = 0, score = 0;
                HashSet<string> seen = new HashSet<string>();
                game.TickUntil(() =>
                {
                    // Shoot the nearest enemy until something scores, then charged shots at one's own feet.
                    Entity target = game.Top<Engine>().Enemies
                        .OrderBy(e => Vector2.Distance(e.Body.Position, player.Body.Position)).FirstOrDefault();
                    // score keeps the highest score seen so far, so a later drop in player.Score
                    // cannot hide that something scored.
                    score = System.Math.Max(score, player.Score);
                    seen.UnionWith(game.Top<Engine>().Enemies.Select(e => e.GetType().Name));
                    // Until the first score the player fires at the nearest enemy, or at its own
                    // position when no enemy is alive.
                    if (score == 0)
                        GameHarness.Aim(code.Camera1, target == null ? player.Body.Position : target.Body.Position, frame++ % 10 < 5, false);
                    else
                        GameHarness.Aim(code.Camera1, player.Body.Position + new Vector2(0, 80), false, frame++ % 60 < 50);
                    // The loop ends only on the player's death, after which the run's score has
                    // been recorded.
                    return player.dead;
                }, 3000, "death");
                // The walkers' group (GreenBlastSmall is a priest's shot).
                Assert.Empty(seen.Except(new[]
                    { "Tribal", "Predator", "ShieldGuard", "Guard", "Sniper", "Priest", "HeavyGuard", "GreenBlastSmall" }));
                Assert.True(score > 0, "no score");
                // The level info keeps the best score seen during the run.
                Assert.Equal(score, Info(game, "Interference").SurvivalScore);
            }
        }

        [Fact]
        public void ArmlessFiresNothingAndTheLastEnemyEndsItWithTheTime()
        {
            using (GameHarness game = OpenCampaign())
            {
                ChooseMode(game, 3);
                // Start is two up from the map (the menu wraps).
                CapsizedGame code = StartMatch(game, Keys.Up, Keys.Up);
                Assert.Equal("Armless_Abduction", game.Top<Engine>().Level);
                int frame = 0;
                game.TickUntil(() =>
                {
                    // Aims 300 to the right of the player and 300 up (negative Y, as +80 is at the
                    // feet), holding fire five ticks of every ten.
                    GameHarness.Aim(code.Camera1, code.Player1Ent.Body.Position + new Vector2(300, -300), frame++ % 10 < 5, false);
                    return game.Top<LevelComplete>() != null;
                }, 2000, "every enemy dead");
                // Fire was held on half the ticks, yet no shot may have been counted.
                Assert.Equal(0, code.Player1Shots);
                Assert.True(Info(game, "Abduction").ArmlessTime > 0, "time not recorded");
            }
        }

        [Fact]
        public void DuelRunsSplitScreenOnTwoGamepadsAndWithoutThemSaysSo()
        {
            using (GameHarness game = OpenCampaign())
            {
                ChooseMode(game, 4);
                // Without two connected pads, choosing Duel gives this message instead of the
                // setup.
                Assert.Equal("Two Gamepads need to be connected to play Duel", game.Message());
                game.Press(Keys.Enter);
                // A state built with the constructor marks the pad as connected, with sticks
                // centred and triggers at 0; both pads are connected while the message closes.
                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
                GamePad.SetState(PlayerIndex.Two, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
                game.TickUntil(() => game.Top<MessageBoxScreen>() == null, what: "message closed");
                // Enter again picks Duel, the entry still under the cursor, which now opens the
                // setup.
                game.Press(Keys.Enter);
                CapsizedGame code = StartMatch(game, Keys.Up, Keys.Up);
                // Duel splits the screen: two screens, a second camera, and player two bound to
                // pad Two.
                Assert.Equal(2, game.Top<Engine>().ScreenCount);
                Assert.NotNull(code.Camera2);
                Assert.Equal(PlayerIndex.Two, code.Player2Ent.PlayerIndex);
                float start = code.Player2Ent.Body.Position.X;
                int frame = 0;
                game.TickUntil(() =>
                {
                    // Pad one fires its trigger; pad two walks.
                    GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, new Vector2(1, 0), 0, frame++ % 10 < 5 ? 1 : 0));
                    // Pad two's left stick at X = 1 also sets LeftThumbstickRight; the wait ends
                    // once it has moved more than 50 units along X and pad one has fired.
                    GamePad.SetState(PlayerIndex.Two, new GamePadState(new Vector2(1, 0), Vector2.Zero, 0, 0));
                    return code.Player1Shots > 0 && System.Math.Abs(code.Player2Ent.Body.Position.X - start) > 50;
                }, 600, "both pads play");
            }
        }

        /// <summary>
        /// Star gates: half the campaign's best stars against 20/30/40/50. Map locks: an arcade map
        /// opens once its campaign level is beaten.
        /// </summary>
        [Theory]
        [InlineData(0, 39, null, 0, "20 stars in campaign to access")]
        [InlineData(1, 59, null, 0, "30 stars in campaign to access")]
        [InlineData(2, 79, null, 0, "40 stars in campaign to access")]
        [InlineData(3, 99, null, 0, "50 stars in campaign to access")]
        [InlineData(3, 100, null, 0, "Complete ABDUCTION in Campaign to access")]
        [InlineData(2, 80, "Chasm", 1, "Survival_Chasm")]
        [InlineData(3, 100, "Crater", 2, "Armless_Crater")]
        public void StarGatesAndMapLocks(int mode, int stars, string beaten, int maps, string expected)
        {
            using (GameHarness game = new GameHarness((ref GameConfig c) =>
            {
                c.DeveloperMode = true;
                // All the stars go on the first level. With mode 0, 39 half stars make 19.5, below
                // the gate of 20, so it is refused; 40 would pass.
                c.LevelInfos[0].BestStars = stars;
                for (int i = 0; i < c.LevelInfos.Length; i++)
                    c.LevelInfos[i].Beaten = c.LevelInfos[i].LevelName == beaten;
            }))
            {
                ChooseMode(game, mode);
                // No message means the star gate let the mode open its setup.
                if (game.Message() == null)
                {
                    // In the setup, each Enter moves the map entry on by one map (one reaches
                    // Chasm, two reach Crater), then Up, Up wraps round to Start.
                    PressStart(game, Enumerable.Repeat(Keys.Enter, maps).Concat(new[] { Keys.Up, Keys.Up }).ToArray());
                    // A map lock shows its message only when Start is pressed, so the wait is for
                    // either that message or the level.
                    game.TickUntil(() => game.Message() != null || game.Top<Engine>() != null, what: "start");
                }
                // expected is either the refusal message or the name of the level that started.
                Assert.Equal(expected, game.Message() ?? game.Top<Engine>().Level);
            }
        }
    }
}
