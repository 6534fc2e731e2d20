/*
 * Draws the title backdrop as two horizontally scrolling layers under a fixed foreground and title
 * image, all faded by the screen's transition alpha. Update moves the scroll offsets, and Draw
 * turns them into source rectangles on textures sampled with wrapping, so the layers tile
 * endlessly. The offsets and textures live on ScreenManager rather than on this screen, so the
 * scroll position is shared with anything else that reads them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using PeldaTix.NewMenu;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Scrolling layered backdrop drawn behind the title menus.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor sets the transition times.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(4.0);
            TransitionOffTime = TimeSpan.FromSeconds(2.0);
        }

        #endregion

        #region Load Content


        /// <summary>
        /// Load graphics content for the background.
        /// </summary>
        public override void LoadContent()
        {
        }


        #endregion

        #region Unload Content


        /// <summary>
        /// Unload graphics content used by the background.
        /// </summary>
        public override void UnloadContent()
        {
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Scrolls the background layers.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen so that menus stacked on top do not make the
            // base update treat the backdrop as covered.
            base.Update(gameTime, otherScreenHasFocus, false);

            // The offsets are floats truncated to int at draw time. After 10 updates, mid is at -3
            // and back at 6, so the two layers drift in opposite directions at different speeds.
            ScreenManager.midOffset += new Vector2((float)-0.3, (float)0);
            ScreenManager.backOffset += new Vector2((float)0.6, (float)0);
        }

        /// <summary>
        /// Draws the background.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Immediate sort mode sends each draw as it is made, which lets the sampler changes
            // below take effect after Begin.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            // Wrap addressing makes source rectangles that run past the texture edge tile, so the
            // ever-growing offsets never reach blank space.
            ScreenManager.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            ScreenManager.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            Rectangle backRect = new Rectangle((int)ScreenManager.backOffset.X, (int)ScreenManager.backOffset.Y, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight);
            // Position and origin are both the screen centre at scale 1, so the screen-sized
            // source rectangle lands exactly on the screen.
            ScreenManager.SpriteBatch.Draw(
                ScreenManager.splash_back,
                new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2),
                backRect,
                new Color(Color.White, TransitionAlpha),
                0f,
                new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2),
                1f,
                SpriteEffects.None,
                0f
            );

            Rectangle midRect = new Rectangle((int)ScreenManager.midOffset.X, (int)ScreenManager.midOffset.Y, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight);
            ScreenManager.SpriteBatch.Draw(
                ScreenManager.splash_mid,
                new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2),
                midRect,
                new Color(Color.White, TransitionAlpha),
                0f,
                new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2),
                1f,
                SpriteEffects.None,
                0f
            );

            // The foreground and title are stretched to full screen without offsets and drawn
            // last, so they sit on top of the scrolling layers.
            ScreenManager.SpriteBatch.Draw(
                ScreenManager.splash_fore,
                new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight),
                new Color(Color.White, TransitionAlpha)
            );

            ScreenManager.SpriteBatch.Draw(
                ScreenManager.gametitle,
                new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight),
                new Color(Color.White, TransitionAlpha)
            );

            ScreenManager.SpriteBatch.End();
            
            base.Draw(gameTime);
        }
        #endregion
    }
}
