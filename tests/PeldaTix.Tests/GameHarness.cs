using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PeldaTix;
using PeldaTix.NewMenu;
using Xunit;

// The game works in the current folder and the stand-ins keep input in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeldaTix.Tests
{
    /// <summary>
    /// The game as a player starts it, without a window: a fresh copy of Content in a folder of its
    /// own (the current folder while it runs), Start created there, stepped with Game.Tick and driven
    /// through the XNA stand-in's input.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        static readonly string home = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Folder;
        public readonly Start Game;

        /// <param name="setup">Changes the default config before the start, saved as Config.xfg
        /// (as a player's earlier run would leave it).</param>
        public GameHarness(ConfigSetup setup = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "peldatix-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Path.Combine(home, "Content"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Folder, file.Substring(home.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Directory.CreateDirectory(Path.Combine(Folder, "Content", "Logs"));
            Directory.SetCurrentDirectory(Folder);
            Keyboard.SetState(new KeyboardState());
            Mouse.SetState(new MouseState());
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                GamePad.SetState(i, default(GamePadState));
            if (setup != null)
            {
                GameConfig config = ReadConfig("Default.xfg");
                setup(ref config);
                using (FileStream file = File.Create(Path.Combine("Content", "Config.xfg")))
                    new BinaryFormatter().Serialize(file, config);
            }
            Game = new Start();
        }

        public delegate void ConfigSetup(ref GameConfig config);

        public ScreenManager Screens { get { return Game.screenManager; } }

        public T Top<T>() where T : GameScreen
        {
            return Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        public void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Game.Tick();
        }

        /// <summary>Ticks until the condition holds; fails after the given number of frames.</summary>
        public void TickUntil(Func<bool> condition, int frames = 1200, string what = "condition")
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition())
                    return;
                Game.Tick();
            }
            Assert.True(condition(), what + " not reached in " + frames + " frames");
        }

        /// <summary>Waits for the loading screen to bring up a level (another than the one given),
        /// then starts it with space.</summary>
        public Engine Begin(Engine before = null)
        {
            TickUntil(() => Top<Engine>() != null && Top<Engine>() != before && Top<LoadingScreen>() != null, what: "level loaded");
            Tick(10);
            Press(Keys.Space);
            TickUntil(() => Top<LoadingScreen>() == null, what: "level started");
            return Top<Engine>();
        }

        /// <summary>Skips the playing video as a player does: Esc, then Enter on the question.</summary>
        public void SkipVideo()
        {
            Press(Keys.Escape);
            TickUntil(() => Top<MessageBoxScreen>() != null, what: "skip question");
            Press(Keys.Enter);
        }

        /// <summary>Holds the keys for one frame, then lets go for one.</summary>
        public void Press(params Keys[] keys)
        {
            Keyboard.SetState(new KeyboardState(keys));
            Tick();
            Keyboard.SetState(new KeyboardState());
            Tick();
        }

        /// <summary>The text of the topmost message box, or null when none is open.</summary>
        public string Message()
        {
            MessageBoxScreen box = Top<MessageBoxScreen>();
            return box == null ? null : (string)typeof(MessageBoxScreen)
                .GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        /// <summary>Points the mouse at a world point through the camera, with the buttons and wheel given.</summary>
        public static void Aim(Camera camera, Vector2 world, bool left = false, bool right = false, int wheel = 0)
        {
            Vector2 screen = Vector2.Transform(world, camera.Transform);
            ButtonState up = ButtonState.Released;
            Mouse.SetState(new MouseState((int)screen.X, (int)screen.Y, wheel, left ? ButtonState.Pressed : up, up,
                right ? ButtonState.Pressed : up, up, up));
        }

        /// <summary>Reads a config file of Content as the game writes it.</summary>
        public static GameConfig ReadConfig(string name)
        {
            using (FileStream file = File.OpenRead(Path.Combine("Content", name)))
                return (GameConfig)new BinaryFormatter().Deserialize(file);
        }

        /// <summary>The error logs the game wrote, each with its text.</summary>
        public string[] Logs()
        {
            return Directory.GetFiles(Path.Combine(Folder, "Content", "Logs"), "*.log")
                .Select(log => log + ": " + File.ReadAllText(log)).ToArray();
        }

        public void Dispose()
        {
            Screens.gameexiting = true;
            Game.Dispose();
            Keyboard.SetState(new KeyboardState());
            Directory.SetCurrentDirectory(home);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
