/*
 * Shows a layered title splash that fades in over three seconds and then hands over to
 * MainMenuScreen, either when the player presses select or on its own once the fade-in is nearly
 * done. Update drives the fade through GameScreen.Update and ties a bloom blur to it. Draw paints
 * four layers at the current TransitionAlpha. A cancel press opens a confirmation screen, and
 * accepting it quits the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace PeldaTix.NewMenu
{
    class SplashStart : GameScreen
    {
        private PlayerIndex Selector;

        public RenderTarget2D FullBright;

        public SplashStart()
        {
            TransitionOnTime = TimeSpan.FromSeconds(3);
            TransitionOffTime = TimeSpan.FromSeconds(2);
        }

        /// <summary>
        /// Select sets IsExiting through ExitScreen before adding the menu, which stops Update's
        /// automatic hand-over from adding a second MainMenuScreen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuSelect(null, out Selector))
            {

                ScreenManager.SoundBank.PlayCue("menu fades_01-01");
                ExitScreen();
                ScreenManager.AddScreen(new MainMenuScreen(ScreenManager), null);
                
            }

            if (input.IsMenuCancel(null, out Selector))
            {
                OnCancel();
            }

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // This runs before base.Update, so it uses last frame's alpha. Integer division maps
            // alpha 0 to 256, 127 to 2 and 255 to 1, so the blur drops steeply as the splash fades
            // in.
            ScreenManager.Bloom.settings2.BlurAmount = (255 / (TransitionAlpha + 1)) + 1;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Alpha above 250 means TransitionPosition is below about 0.02, near the end of the
            // fade-in. The IsExiting check stops this from firing again on each frame of the
            // two-second fade-out.
            if (TransitionAlpha > 250 && !IsExiting)
            {
                ScreenManager.input.UsingMouse = false;
                ExitScreen();
                ScreenManager.AddScreen(new MainMenuScreen(ScreenManager), null);
            }

        }

        public override void LoadContent()
        {
            levelinfofont = ScreenManager.ContentManager.Load<SpriteFont>("Fonts/Franklin14");
            if (ScreenManager.LoadSaveConfig.GameCfg.Soundtrack)
            {
                // Loads the menu song only when no song is named or the current one is not a menu
                // song, so coming back here does not restart music that is already playing.
                if (ScreenManager.Soundtrack.Name == null || (!ScreenManager.Soundtrack.Name.Contains("menu")))
                { ScreenManager.Soundtrack.LoadSong("menu"); }
            }
            PresentationParameters pp = ScreenManager.GraphicsDevice.PresentationParameters;
            // Sized to the back buffer, with one mip level, colour format and the back buffer's
            // multisampling.
            FullBright = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color, pp.MultiSampleType, pp.MultiSampleQuality);

            base.LoadContent();
        }

        protected void OnCancel()
        {
            // Accepting the confirmation marks the manager as exiting and ends the game.
            ExitScreen exitMessageBox = new ExitScreen();
            exitMessageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(ConfirmExitMessageBoxAccepted);
            ScreenManager.AddScreen(exitMessageBox, null);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.gameexiting = true;
            ScreenManager.Game.Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            // Wrap addressing makes source rectangles that run past a texture's edge repeat the
            // image, which the offset rectangles below rely on.
            ScreenManager.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            ScreenManager.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            Rectangle rect3 = new Rectangle((int)ScreenManager.backOffset.X, (int)ScreenManager.backOffset.Y, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight);
            // The background and middle layers take a screen-sized window from their textures at
            // backOffset and midOffset. Putting both origin and position at the screen centre lays
            // that window over the whole screen.
            ScreenManager.SpriteBatch.Draw(ScreenManager.splash_back, new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2), new Rectangle?(rect3), new Color(Color.White, TransitionAlpha), 0f, new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2), 1f, SpriteEffects.None, 0f);
           
            Rectangle rect4 = new Rectangle((int)ScreenManager.midOffset.X, (int)ScreenManager.midOffset.Y, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight);
            ScreenManager.SpriteBatch.Draw(ScreenManager.splash_mid, new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2), new Rectangle?(rect4), new Color(Color.White, TransitionAlpha), 0f, new Vector2(ScreenManager.ScreenWidth / 2, ScreenManager.ScreenHeight / 2), 1f, SpriteEffects.None, 0f);
          
            // Foreground and title are stretched over the whole screen, and every layer shares the
            // TransitionAlpha tint so they all fade together.
            ScreenManager.SpriteBatch.Draw(ScreenManager.splash_fore, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));
         
            ScreenManager.SpriteBatch.Draw(ScreenManager.gametitle, new Rectangle(0, 0, ScreenManager.ScreenWidth, ScreenManager.ScreenHeight), new Color(Color.White, TransitionAlpha));

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
