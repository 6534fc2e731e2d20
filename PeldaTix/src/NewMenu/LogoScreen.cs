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
    /// The logo screen is the first thing displayed when the game starts up.
    /// </summary>
    class LogoScreen : GameScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor sets the transition times.
        /// </summary>
        public LogoScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(4.0);
            TransitionOffTime = TimeSpan.FromSeconds(2.0);
        }

        #endregion

        #region Load Content


        /// <summary>
        /// Load graphics content for the logo.
        /// </summary>
        public override void LoadContent()
        {
        }


        #endregion

        #region Unload Content


        /// <summary>
        /// Unload graphics content used by the logo.
        /// </summary>
        public override void UnloadContent()
        {
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the logo and moves on to the next screen once it has faded out.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // TransitionPosition reaches 0 once the logo has fully faded in, so the fade-out
            // starts right away.
            if (TransitionPosition == 0)
                ExitScreen();

            // The next screens are handed over shortly before the fade-out ends. First-time
            // players get the intro video, unless developer mode is on.
            if (ScreenState == ScreenState.TransitionOff && TransitionPosition > 0.95)
            {
                this.ScreenManager.RemoveScreen(this);
                if (this.ScreenManager.LoadSaveConfig.GameCfg.FirstTime && !this.ScreenManager.LoadSaveConfig.GameCfg.DeveloperMode)
                    this.ScreenManager.AddScreen(new PlayVideo("intro"), null);
                else
                {
                    // The backdrop is added before the splash menu so it draws beneath it.
                    this.ScreenManager.AddScreen(new BackgroundScreen(), null);
                    this.ScreenManager.AddScreen(new SplashStart(), null);
                }

            }

            // Passing false stops screens added above from changing this screen's own transition.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Draws the logo.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The logo is centered by subtracting half its size, using integer division.
            ScreenManager.SpriteBatch.Draw(ScreenManager.dalrara_logo, ScreenManager.ScreenCenter - new Vector2(ScreenManager.dalrara_logo.Width / 2, ScreenManager.dalrara_logo.Height / 2), new Color(Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.End();

        }
        #endregion
    }
}
