/*
 * Plays campaign levels, either loaded directly through LoadingScreen.Load (Play) or chosen from
 * the menu, and waits until player 1 has landed before each test acts. Input is held by setting
 * keyboard, mouse or gamepad state and ticking many frames, whereas GameHarness.Press holds keys
 * for one frame only. Key choices come from the live keybindings, and the mouse is aimed at world
 * points through the level camera. The assertions then read bodies, counters and engine flags
 * directly.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Capsized;
using PeldaTix.Capsized.Entities;
using PeldaTix.Capsized.Weapons;
using PeldaTix.NewMenu;
using PeldaTix.Physics;
using Xunit;

namespace PeldaTix.Tests
{
    /// <summary>Playing inside a campaign level: moving, the hook, weapons, lives, developer keys, co-op.</summary>
    public class PlayTests
    {
        [Fact]
        public void PushedRightThePlayerWalksAlongTheFloorAndJumpsOffIt()
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, "Abduction");
                // The level's tribal shoots once the player is in sight; a hit would jostle the landing.
                foreach (Entity tribal in level.Tribals.ToArray())
                    tribal.Die();
                Player player = level.Player1Ent;
                // Smaller Y is higher up; the jump below checks for Y falling under floor − 150.
                float floor = player.Body.Position.Y;
                float start = player.Body.Position.X;
                Keyboard.SetState(new KeyboardState(Bind(game).Right.Key));
                for (int i = 0; i < 60; i++)
                {
                    game.Tick();
                    // Every walking frame must stay within one unit of the starting height, so the
                    // walk neither bounces nor sinks.
                    Assert.InRange(player.Body.Position.Y, floor - 1, floor + 1);
                    // The mouse rests at the top left, so the player faces left and runs backwards.
                    Assert.InRange(player.RunAnim.Frame, 0, player.RunAnim.framecount - 1);
                }
                Assert.True(player.Body.Position.X > start + 150, "walked to " + player.Body.Position.X);
                Assert.True(floor < 1300 - 50, "the player stands in the floor at " + floor);

                Keyboard.SetState(new KeyboardState(Bind(game).Up.Key));
                // Up is held until the player rises 150 units, within 60 frames. The landing wait
                // then needs both onground and zero vertical speed.
                game.TickUntil(() => player.Body.Position.Y < floor - 150, 60, "jump");
                Keyboard.SetState(new KeyboardState());
                game.TickUntil(() => player.onground && player.Body.LinearVelocity.Y == 0, 120, "landing");
                Assert.InRange(player.Body.Position.Y, floor - 1, floor + 1);
            }
        }

        [Fact]
        public void DyingWithNoLivesLeftOpensTheGameOverMenu()
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, "Abduction");
                Player player = level.Player1Ent;
                // With no lives left, the next death is final instead of respawning.
                player.Lives = 0;
                // Powerup_nano holds an expiry time, here 10 seconds past the engine clock; the
                // wait then needs all five nanobots to appear.
                player.Powerup_nano = game.Top<Engine>().TotalSeconds + 10;
                // The nanobots are copied before the death, so the check below can still find them
                // after the list is emptied.
                game.TickUntil(() => player.Nanobots.Count == 5, 30, "nanobots");
                Nanobot[] nanobots = player.Nanobots.ToArray();
                player.Pain(player.Body.Position, 1000);
                game.TickUntil(() => game.Top<PauseMenuScreen>() != null, 300, "game-over menu");
                Assert.True(player.dead);
                Assert.All(nanobots, nanobot => Assert.True(nanobot.dead));
                Assert.Empty(player.Nanobots);
                // The same Player object remains, showing that no respawn happened.
                Assert.Same(player, level.Player1Ent);
                Assert.False(game.Top<Engine>().allowPause);
            }
        }

        [Fact]
        public void ACheckpointGivesALifeAndDeathRespawnsThereWithOneLess()
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, "CrashSite");
                Player player = level.Player1Ent;
                int lives = player.Lives;
                Keyboard.SetState(new KeyboardState(Bind(game).Right.Key));
                // A checkpoint shows up as one extra life; holding Right walks the player there
                // within 600 frames.
                game.TickUntil(() => player.Lives == lives + 1, 600, "checkpoint at x 2000");
                Keyboard.SetState(new KeyboardState());
                // Thirty idle frames let the player settle before the fatal hit.
                game.Tick(30);

                player.Pain(player.Body.Position, 1000);
                game.TickUntil(() => level.Player1Ent != player, 300, "respawn");
                // The respawn lands at the checkpoint. Lives return to the starting count, because
                // the checkpoint gave one and the death took one.
                Assert.Equal(new Vector2(2000, 1240), level.Player1Ent.Body.Position);
                Assert.Equal(lives, level.Player1Ent.Lives);
                Assert.Equal(1, level.PlayerDeaths);
                // The new player carries the very same weapon collection, not a copy.
                Assert.Same(player.Weapons, level.Player1Ent.Weapons);
            }
        }

        [Theory]
        [InlineData("CrashSite", false)]
        [InlineData("Dues", true)]
        public void TheJetpackBurnsFuelAndRechargesOnlyWhereTheLevelSays(string name, bool recharges)
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, name);
                Player player = level.Player1Ent;
                // Waiting for more than 20 fuel makes sure a 30-frame burn never runs dry.
                game.TickUntil(() => player.jetpackfuel > 20, 300, "fuel");
                float fuel = player.jetpackfuel;
                float height = player.Body.Position.Y;
                Keyboard.SetState(new KeyboardState(Bind(game).Jetpack.Key));
                game.Tick(30);
                Keyboard.SetState(new KeyboardState());
                Assert.True(player.Body.Position.Y < height - 40, "flew to " + player.Body.Position.Y);
                Assert.True(player.jetpackfuel < fuel - 2, "fuel " + fuel + " -> " + player.jetpackfuel);

                fuel = player.jetpackfuel;
                game.Tick(120);
                // After 120 idle frames, fuel rises in Dues but not in CrashSite.
                Assert.Equal(recharges, player.jetpackfuel > fuel);
            }
        }

        [Fact]
        public void TheHookPullsThePlayerToAWallAndPullsAndThrowsALightObject()
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, "Interference");
                Player player = level.Player1Ent;
                // Aims at world x = 50, 20 units above the player's centre, before throwing the
                // hook.
                GameHarness.Aim(level.Camera1, new Vector2(50, player.Body.Position.Y - 20));
                game.Press(Bind(game).Hook.Key);
                game.TickUntil(() => player.Body.Position.X < 250, 120, "pulled to the left wall");
                Assert.NotNull(player.Hook_main);
                game.Press(Bind(game).Hook.Key);
                // A second press releases the hook, so Hook is empty again.
                Assert.Null(player.Hook);

                // The boulder is the first brush marked movable = 1.
                Brush boulder = game.Top<Engine>().Brushes.First(b => b.movable == 1);
                Keyboard.SetState(new KeyboardState(Bind(game).Right.Key));
                // Walks right until the player is within 350 units to the left of the boulder.
                game.TickUntil(() => player.Body.Position.X > boulder.Body.Position.X - 350, 900, "walk to the boulder");
                Keyboard.SetState(new KeyboardState());
                Vector2 lying = boulder.Body.Position;
                GameHarness.Aim(level.Camera1, lying);
                game.Press(Bind(game).Hook.Key);
                game.TickUntil(() => Vector2.Distance(boulder.Body.Position, lying) > 100, 120, "boulder pulled");
                Assert.NotNull(player.Hook_fixed);

                game.Press(Bind(game).Hook.Key);
                // Releasing the hook while it holds the boulder throws it at more than 500 units
                // per second.
                Assert.True(boulder.Body.LinearVelocity.Length() > 500, "thrown at " + boulder.Body.LinearVelocity);
            }
        }

        [Fact]
        public void APickedUpWeaponIsChosenByKeysAndWheelAndItsShotsKillAnEnemyIntoGibs()
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, "Abduction");
                Engine engine = game.Top<Engine>();
                Player player = level.Player1Ent;
                Keyboard.SetState(new KeyboardState(Bind(game).Right.Key));
                // The mortar ammo pickup makes the mortar the current weapon.
                game.TickUntil(() => player.CurrentWeapon is Mortar, 300, "mortar ammo at x 1200");
                Keyboard.SetState(new KeyboardState());
                game.Tick(20);
                game.Press(Keys.D1);
                Assert.IsType<Blaster>(player.CurrentWeapon);
                game.Tick(20);
                // XNA's scroll wheel value adds up over time, so moving it from 0 to 120 is one
                // notch forward. Later aims keep 120, so they scroll no further.
                GameHarness.Aim(level.Camera1, player.Body.Position + new Vector2(300, -100), wheel: 120);
                game.Tick(2);
                Assert.IsType<Mortar>(player.CurrentWeapon);

                float ammo = player.CurrentWeapon.Ammo;
                // A right click is secondary fire, and it must use up ammo.
                GameHarness.Aim(level.Camera1, player.Body.Position + new Vector2(300, -100), right: true, wheel: 120);
                game.Tick(2);
                Assert.True(player.CurrentWeapon.Ammo < ammo, "secondary fire");

                Entity tribal = engine.Enemies.Single();
                // Health is reset every frame so return fire can't end the test. The left button
                // alternates between pressed and released, giving a fresh click every other frame,
                // for up to 900 frames.
                for (int i = 0; i < 900 && !tribal.dead; i++)
                {
                    player.health = 100;
                    GameHarness.Aim(level.Camera1, tribal.Body.Position, left: i % 2 == 0, wheel: 120);
                    game.Tick();
                }
                Assert.True(tribal.dead, "the tribal outlived the shots");
                Assert.Equal(1, level.currentKills);
                // A killed enemy leaves Gib entities behind.
                Assert.Contains(engine.Entities, e => e is Gib);
                Assert.Empty(game.Logs());
            }
        }

        [Fact]
        public void WalkingOntoASecretCountsIt()
        {
            using (GameHarness game = new GameHarness(Player1))
            {
                CapsizedGame level = Play(game, "Abduction");
                Keyboard.SetState(new KeyboardState(Bind(game).Left.Key));
                // The find is also written into the engine config's level entry at index 1.
                game.TickUntil(() => level.SecretsFound == 1, 300, "secret at x 180");
                Assert.True(game.Top<Engine>().Config.LevelInfos[1].Secret1);
            }
        }

        [Fact]
        public void DeveloperKeysToggleTheDebugViewThreadsGodModeAndNoClipAndLeavingWritesTheGameLog()
        {
            // Game logging is switched on so that leaving the level writes a log file, which is
            // checked at the end.
            using (GameHarness game = new GameHarness((ref GameConfig c) => { c.DeveloperMode = true; c.GameLogging = true; }))
            {
                Assert.Null(game.Top<LogoScreen>());
                CapsizedGame level = Play(game, "Abduction");
                Engine engine = game.Top<Engine>();
                Player player = level.Player1Ent;
                game.Press(Keys.F1);
                Assert.True(engine.DebugMode);

                // F2 swaps the physics strategy, and a 30-frame walk checks that the threaded one
                // still moves the player.
                game.Press(Keys.F2);
                Assert.IsType<MultiThreadedStrategy>(engine.physicsUpdateStrategy);
                float x = player.Body.Position.X;
                Keyboard.SetState(new KeyboardState(Bind(game).Right.Key));
                game.Tick(30);
                Assert.True(player.Body.Position.X > x + 50, "threaded physics stood still");
                game.Press(Keys.F2);
                Assert.IsType<SingleThreadedStrategy>(engine.physicsUpdateStrategy);

                // F5 is god mode: 50 damage leaves health at 100.
                game.Press(Keys.F5);
                player.Pain(player.Body.Position, 50);
                Assert.Equal(100, player.health);

                // F7 is no clip: holding S for 10 frames drops the player more than 150 units,
                // through the floor.
                game.Press(Keys.F7);
                float y = player.Body.Position.Y;
                Keyboard.SetState(new KeyboardState(Keys.S));
                game.Tick(10);
                Assert.True(player.Body.Position.Y > y + 150, "no clip stopped at the floor");

                Keyboard.SetState(new KeyboardState());
                game.Press(Keys.Escape);
                // Up moves from the first pause entry to the exit entry, and Left with Enter
                // confirms the exit question.
                game.Press(Keys.Up);
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<ExitScreen>() != null, what: "exit question");
                game.Press(Keys.Left);
                game.Press(Keys.Enter);
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                // Exactly one log matching this pattern must exist after leaving.
                Assert.Single(Directory.GetFiles(Path.Combine("Content", "Logs"), "2_*.log"));
            }
        }

        [Fact]
        public void ASecondPlayerOnAGamepadJoinsTheCampaignAndRespawnsBesideTheFirst()
        {
            // Co-op is set in the config before the start, so the campaign begins with two
            // players.
            using (GameHarness game = new GameHarness((ref GameConfig c) => { c.FirstTime = false; c.COOP = true; }))
            {
                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
                game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
                game.Press(Keys.Enter);
                // Waiting for the map to become active keeps the next Enter from being lost during
                // the screen transition.
                game.TickUntil(() => game.Top<SinglePlayer>() != null && game.Top<SinglePlayer>().ScreenState == ScreenState.Active, what: "map");
                game.Press(Keys.Enter);
                CapsizedGame level = Begin(game);
                Player second = level.Player2Ent;
                Assert.Equal(2, game.Top<Engine>().PlayerCount);

                float x = second.Body.Position.X;
                // The left stick of pad One moves the second player, so the keyboard stays with
                // player 1.
                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.UnitX, Vector2.Zero, 0, 0));
                game.Tick(30);
                Assert.True(second.Body.Position.X > x + 50, "the second player stood still");

                int lives = level.Player1Ent.Lives;
                second.Pain(second.Body.Position, 1000);
                game.TickUntil(() => level.Player2Ent != second, 300, "respawn");
                // Player 2 respawns on player 1's position and uses up one of player 1's lives.
                Assert.Equal(level.Player1Ent.Body.Position, level.Player2Ent.Body.Position);
                Assert.Equal(lives - 1, level.Player1Ent.Lives);
            }
        }

        /// <summary>A player's earlier run: the intro seen.</summary>
        static void Player1(ref GameConfig config)
        {
            config.FirstTime = false;
        }

        /// <summary>
        /// Reads the live bindings, so the tests follow whatever keys the config holds.
        /// </summary>
        static Keybinds Bind(GameHarness game)
        {
            return game.Screens.LoadSaveConfig.GameCfg.Keys;
        }

        /// <summary>Starts a campaign level as the map does (SinglePlayer) and waits until its player can be steered.</summary>
        static CapsizedGame Play(GameHarness game, string name)
        {
            game.TickUntil(() => game.Top<MainMenuScreen>() != null, what: "main menu");
            // The Engine is built and handed to the loading screen directly, skipping the map
            // menu.
            LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new Engine(GameType.MAIN, name, 1, 1, null));
            return Begin(game);
        }

        /// <summary>Begins the loaded level and waits for player 1 to land.</summary>
        static CapsizedGame Begin(GameHarness game)
        {
            CapsizedGame level = (CapsizedGame)game.Begin().Gamecode;
            // The player is ready once PlayerStarting has cleared and it stands on the ground.
            game.TickUntil(() => !level.Player1Ent.PlayerStarting && level.Player1Ent.onground, what: "player on the ground");
            return level;
        }
    }
}
