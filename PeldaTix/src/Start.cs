/*
 * Boots the game: it initialises the Steam wrapper, creates the graphics device manager and the
 * screen manager, applies the saved config (fullscreen, UI culture, back buffer size) and queues
 * the first screens. The screen manager must exist before any setting is read, because the config
 * is reached through it. Each frame, Update confines the cursor to the window while the game is
 * active, calls steam.Update while the SteamUpdate flag is set, then lets the registered
 * components update. Main runs the game and, if anything throws, writes the exception text to a
 * log file as XML.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PeldaTix.NewMenu;
using PeldaTix.Properties;
using SteamManaged;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;

namespace PeldaTix
{
    public class Start : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Gates the per-frame steam.Update call; it is cleared as soon as that call throws, so a
        /// failing Steam update is not retried each frame.
        /// </summary>
        Boolean SteamUpdate;

        public ScreenManager screenManager;
        private SteamWrapper steam;


        public Start()
        {
            steam = new SteamWrapper();
            steam.Init();

            graphics = new GraphicsDeviceManager(this);
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
            Content.RootDirectory = "Content";
            this.IsFixedTimeStep = true;
            IsMouseVisible = false;

            screenManager = new ScreenManager(this, graphics);
            // Set before the device is created, so the game starts in the saved window mode.
            graphics.IsFullScreen = screenManager.LoadSaveConfig.GameCfg.Fullscreen;
            screenManager.LoadSaveConfig.steam = steam;

            // A LanguageSwitch outside 0 to 4 leaves Resources.Culture unchanged.
            if (screenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 0)
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo("en");
            }
            else if (screenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 1)
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo("de");
            }
            else if (screenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 2)
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo("fr");
            }
            else if (screenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 3)
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo("it");
            }
            else if (screenManager.LoadSaveConfig.GameCfg.LanguageSwitch == 4)
            {
                Properties.Resources.Culture = new System.Globalization.CultureInfo("es");
            }

            Int32 width;
            Int32 height;

            // Any ResolutionSwitch outside 0 to 4 falls back to 1920x1080, the same as 0.
            if (screenManager.LoadSaveConfig.GameCfg.ResolutionSwitch == 0)
            {
                width = 1920;
                height = 1080;
            }
            else if (screenManager.LoadSaveConfig.GameCfg.ResolutionSwitch == 1)
            {
                width = 1280;
                height = 720;
            }
            else if (screenManager.LoadSaveConfig.GameCfg.ResolutionSwitch == 2)
            {
                width = 1280;
                height = 1024;
            }
            else if (screenManager.LoadSaveConfig.GameCfg.ResolutionSwitch == 3)
            {
                width = 1440;
                height = 900;
            }
            else if (screenManager.LoadSaveConfig.GameCfg.ResolutionSwitch == 4)
            {
                width = 1680;
                height = 1050;
            }
            else
            {
                width = 1920;
                height = 1080;
            }
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;

            // Components are updated and drawn through base.Update and base.Draw, so the screen
            // manager and message display run every frame.
            Components.Add(screenManager);
            Components.Add(new MessageDisplayComponent(this));

            // In normal mode only the logo screen is queued; developer mode goes straight to the
            // background and splash screens.
            if (screenManager.LoadSaveConfig.GameCfg.DeveloperMode == false)
            {
                screenManager.AddScreen(new LogoScreen(), null);
            }
            else
            {
                screenManager.AddScreen(new BackgroundScreen(), null);
                screenManager.AddScreen(new SplashStart(), null);
            }
            
         }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
        }

        [DllImport("user32.dll")]
        static extern void ClipCursor(
            [In]
            ref Rectangle rect);

        protected override void Update(GameTime gameTime)
        {
            if (base.IsActive)
            {
                Rectangle rect = Window.ClientBounds;
                // Win32 ClipCursor takes left, top, right and bottom, while the XNA Rectangle
                // holds a size, so width and height become right and bottom. A window at (100, 50)
                // sized 1280x720 gives right 1380 and bottom 770.
                rect.Width += rect.X;
                rect.Height += rect.Y;
                ClipCursor(ref rect);
            }

            if (SteamUpdate)
            {
                try
                {
                    steam.Update();
                }
                catch
                {
                    SteamUpdate = false;
                }

            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Draws with a fully transparent clear colour, and the components then draw over it.
            graphics.GraphicsDevice.Clear(Color.TransparentBlack);

            base.Draw(gameTime);
        }

        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // PreserveContents keeps the back buffer's contents when render targets are switched,
            // instead of letting them be discarded.
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
        }

        static void Main(string[] args)
        {
            try
            {
                using (Start game = new Start())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                // Millisecond is only 0 to 999, so two crashes can produce the same name. The
                // Delete and OpenOrCreate then replace the earlier log.
                string filename = "Content\\Logs\\StartupError_" + System.DateTime.Now.Millisecond + ".log";
                FileInfo file = new FileInfo(filename);
                file.Delete();
                FileStream fs = File.Open(filename, FileMode.OpenOrCreate);
                // The exception text is written as a serialized XML string, not as plain text.
                XmlSerializer serializer = new XmlSerializer(typeof(string));
                serializer.Serialize(fs, e.ToString());
                fs.Close();
            }

         }

        /// <summary>
        /// Shuts Steam down only when the garbage collector finalises the game object.
        /// </summary>
        ~Start()
        {
            steam.Shutdown();
        }
    }
}
