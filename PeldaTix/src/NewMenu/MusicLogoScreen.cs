/*
 * Shows a centred logo that fades in over 3 seconds and out over 1. As soon as the fade-in ends
 * the screen starts exiting itself. Near the end of the fade-out it hands over to the intro video
 * on first launch, or else to the background and splash screens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace PeldaTix.NewMenu
{
	internal class MusicLogoScreen : GameScreen
	{
		public MusicLogoScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(3);
			TransitionOffTime = TimeSpan.FromSeconds(1);
		}
		public override void LoadContent()
		{
		}
		public override void UnloadContent()
		{
		}
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// A TransitionPosition of 0 means fully faded in, so the logo starts leaving at once,
			// with no hold time.
			if (TransitionPosition == 0f)
			{
				this.ExitScreen();
			}
			if (ScreenState == ScreenState.TransitionOff)
			{
				// Handing over above 0.95 removes this screen directly, before the base fade-out
				// would finish.
				if (TransitionPosition > 0.95f)
				{
					if (this.ScreenManager.LoadSaveConfig.GameCfg.FirstTime)
					{
						this.ScreenManager.RemoveScreen(this);
						this.ScreenManager.AddScreen(new PlayVideo("intro"), null);
					}
					else
					{
						this.ScreenManager.RemoveScreen(this);
						this.ScreenManager.AddScreen(new BackgroundScreen(), null);
						this.ScreenManager.AddScreen(new SplashStart(), null);
					}
				}
			}
			// Passing false for coveredByOtherScreen keeps the base transition running even if
			// another screen is on top.
			base.Update(gameTime, otherScreenHasFocus, false);
		}
		public override void Draw(GameTime gameTime)
		{
			this.ScreenManager.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend);
			// Centred by subtracting half the logo size, with TransitionAlpha as its opacity, so
			// it fades with the screen.
			this.ScreenManager.SpriteBatch.Draw(this.ScreenManager.music_logo, this.ScreenManager.ScreenCenter - new Microsoft.Xna.Framework.Vector2((float)(this.ScreenManager.music_logo.Width / 2), (float)(this.ScreenManager.music_logo.Height / 2)), new Microsoft.Xna.Framework.Graphics.Color(Microsoft.Xna.Framework.Graphics.Color.White, TransitionAlpha));
			this.ScreenManager.SpriteBatch.End();
		}
	}
}
