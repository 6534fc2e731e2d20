/*
 * Shows the credits image as a popup that fades in and out over one second each way. Pressing
 * cancel or select closes it and opens an options screen. With no engine given it opens
 * MainOptions, otherwise Options; the network session is just passed on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace PeldaTix.NewMenu
{
    class Credits : GameScreen
    {
        NetworkSession networkSession;
        Engine engine;

        /// <summary>
        /// Set by the input checks to the player who pressed the button, then given to AddScreen
        /// for the next screen.
        /// </summary>
        PlayerIndex Selector;

        public Credits(Engine engine, NetworkSession networkSession)
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(1);
            this.TransitionOffTime = TimeSpan.FromSeconds(1);
            this.networkSession = networkSession;
            this.engine = engine;
            IsPopup = true;
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuCancel(null, out Selector) || input.IsMenuSelect(null, out Selector))
            {
                ExitScreen();

                // A null engine selects MainOptions, which needs only the screen manager and the
                // session; Options takes the engine.
                if (engine == null)
                    ScreenManager.AddScreen(new MainOptions(ScreenManager, networkSession), Selector);
                else
                    ScreenManager.AddScreen(new Options(engine, networkSession), Selector);
            }
        }

        /// <summary>
        /// Empty, because the image comes from ScreenManager.credits rather than loaded content.
        /// </summary>
        public override void LoadContent()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // Centers the image by halving its size in integers: for an 800x600 image and center
            // (640,360), it draws at (240,60). TransitionAlpha fades it with the screen
            // transition.
            ScreenManager.SpriteBatch.Draw(ScreenManager.credits, ScreenManager.ScreenCenter - new Vector2(ScreenManager.credits.Width / 2, ScreenManager.credits.Height / 2), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.End();

        }
    }
}
