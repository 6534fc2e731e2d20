/*
 * Sets up the game window and its screen stack. The constructor creates the graphics manager and a
 * ScreenManager component, registers it alongside a message display component, and adds a
 * background screen followed by the main menu. Each frame the back buffer is cleared to black
 * before the components draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace PeldaTix.NewMenu
{
    public class PeldaTixGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;

        // The manager that services all the menu screens.
        ScreenManager screenManager;

        public PeldaTixGame()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            // 1067 by 600 gives roughly a 16:9 ratio (1067 / 600 ≈ 1.78).
            graphics.PreferredBackBufferWidth = 1067;
            graphics.PreferredBackBufferHeight = 600;
            // Create the screen manager component.
            screenManager = new ScreenManager(this, graphics);
            Components.Add(screenManager);
            Components.Add(new MessageDisplayComponent(this));

            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new MainMenuScreen(screenManager), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing first means anything the components do not cover shows as black.
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
