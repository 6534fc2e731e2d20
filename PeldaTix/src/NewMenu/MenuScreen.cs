/*
 * Base class for menu screens. HandleInput moves selectedEntry by mouse hit-testing or by wrapping
 * up/down keys, and sends select and cancel to overridable handlers. Update passes each entry its
 * selected state and links the bloom blur to the transition. Draw stacks the entries centred on
 * screen, draws them and the cursor into the FullBright target, runs bloom on it and then copies
 * it to the screen. LoadContent must run before Draw, because it creates FullBright.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.NewMenu
{
	internal abstract class MenuScreen : GameScreen
	{
		/// <summary>
		/// Gives subclasses the same list object as menuEntries, so adding through either one
		/// changes both.
		/// </summary>
		protected IList<MenuEntry> MenuEntries
		{
			get
			{
				return this.menuEntries;
			}
		}

		public List<MenuEntry> menuEntries = new List<MenuEntry>();

		/// <summary>
		/// -1 means nothing is selected; mouse mode sets it whenever the cursor is over no entry.
		/// </summary>
		public int selectedEntry;

		public Vector2 menuoffset;

		private string menuTitle;

		public bool noexit;

		public RenderTarget2D FullBright;

		public string info;
		public MenuScreen(string menuTitle)
		{
			this.menuTitle = menuTitle;
			this.menuoffset = Vector2.Zero;
			this.info = "";
			base.TransitionOnTime = TimeSpan.FromSeconds(1.0);
			base.TransitionOffTime = TimeSpan.FromSeconds(1.0);
		}
		public override void LoadContent()
		{
			PresentationParameters presentationParameters = this.ScreenManager.GraphicsDevice.PresentationParameters;
			// Created at back-buffer size with the back buffer's multisampling, so the menu layer
			// fills the whole screen.
			this.FullBright = new RenderTarget2D(this.ScreenManager.GraphicsDevice, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight, 1, SurfaceFormat.Color, presentationParameters.MultiSampleType, presentationParameters.MultiSampleQuality);
		}
		public override void HandleInput(InputState input)
		{
			if (input.UsingMouse)
			{
				// Cleared first and then set by each entry containing the cursor, so if entries
				// overlap the last one in the list wins.
				this.selectedEntry = -1;
				foreach (MenuEntry current in this.menuEntries)
				{
					Rectangle rectangle = new Rectangle((int)current.mouse_position.X, (int)current.mouse_position.Y, current.GetWidth(), current.GetHeight());
					if (rectangle.Contains((int)this.ScreenManager.MousePosition.X, (int)this.ScreenManager.MousePosition.Y))
					{
						this.selectedEntry = this.menuEntries.IndexOf(current);
					}
				}
				input.IsMenuUp(base.ControllingPlayer);
				input.IsMenuDown(base.ControllingPlayer);
			}
			else
			{
				if (input.IsMenuUp(base.ControllingPlayer))
				{
					this.ScreenManager.MenuTick();
					this.selectedEntry--;
					// Up and down wrap around, e.g. with 3 entries Up from 0 gives 2 and Down from
					// 2 gives 0.
					if (this.selectedEntry < 0)
					{
						this.selectedEntry = this.menuEntries.Count - 1;
					}
				}
				if (input.IsMenuDown(base.ControllingPlayer))
				{
					this.ScreenManager.MenuTick();
					this.selectedEntry++;
					if (this.selectedEntry > this.menuEntries.Count - 1)
					{
						this.selectedEntry = 0;
					}
				}
			}
			PlayerIndex index;
			// Select and cancel are both checked on the same frame; noexit blocks only the cancel.
			if (input.IsMenuSelect(base.ControllingPlayer, out index))
			{
				this.OnSelectEntry(this.selectedEntry, index);
			}
			if (input.IsMenuCancel(base.ControllingPlayer, out index))
			{
				if (!noexit)
				{
					this.OnCancel(index);
				}
			}
		}
		protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
		{
			// Acts on selectedEntry, not on the entryIndex argument, and does nothing when no
			// entry is selected.
			if (this.selectedEntry == -1) { return; }
			this.menuEntries[this.selectedEntry].OnSelectEntry(playerIndex);
		}
		protected virtual void OnCancel(PlayerIndex playerIndex)
		{
			this.ExitScreen();
		}
		/// <summary>
		/// Event-handler form of OnCancel, so a menu entry's event can be wired straight to closing
		/// the screen.
		/// </summary>
		protected void OnCancel(object sender, PlayerIndexEventArgs e)
		{
			this.OnCancel(e.PlayerIndex);
		}
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			for (int i = 0; i < this.menuEntries.Count; i++)
			{
				// Entries count as selected only while the screen is active, so covered screens
				// show no highlight.
				bool isSelected = base.IsActive && i == this.selectedEntry;
				this.menuEntries[i].Update(this, isSelected, gameTime);
			}
			// The blur gets larger as TransitionAlpha falls, so the bloom blurs most while the
			// screen is faded out.
			this.ScreenManager.Bloom.settings2.BlurAmount = 1 + 255 / (this.TransitionAlpha + 1);
		}
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
			SpriteFont font = this.ScreenManager.Font;
			Vector2 position = new Vector2(this.ScreenManager.ScreenWidth / 2, this.ScreenManager.ScreenHeight / 2) + this.menuoffset;
			float totalHeight = 0f;
			for (int i = 0; i < this.menuEntries.Count; i++)
			{
				totalHeight += this.menuEntries[i].GetHeight();
			}
			// Moving up by half the summed entry heights centres the stack on the screen middle
			// plus menuoffset.
			position.Y -= totalHeight / 2f;
			// Menu content is drawn into FullBright rather than the back buffer, so bloom can
			// process it before it is shown.
			this.ScreenManager.GraphicsDevice.SetRenderTarget(0, this.FullBright);
			this.ScreenManager.GraphicsDevice.Clear(Color.TransparentBlack);
			this.ScreenManager.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
			spriteBatch.Draw(this.ScreenManager.box, new Rectangle(0, 0, this.ScreenManager.ScreenWidth, this.ScreenManager.ScreenHeight), new Color(Color.White, this.TransitionAlpha));
			for (int j = 0; j < this.menuEntries.Count; j++)
			{
				MenuEntry menuEntry = this.menuEntries[j];
				bool isSelected = j == this.selectedEntry;
				menuEntry.Draw(this, position, isSelected, gameTime);
				position.Y += menuEntry.GetHeight();
				position.Y += menuEntry.Spacing;
			}
			// The cursor is hidden while MousePosition is exactly zero.
			if (ScreenManager.MousePosition != Vector2.Zero)
			spriteBatch.Draw(this.ScreenManager.mousecursor, this.ScreenManager.MousePosition - new Vector2(this.ScreenManager.mousecursor.Width / 2, this.ScreenManager.mousecursor.Height / 2), new Color(Color.White, this.TransitionAlpha));
			spriteBatch.End();
			// The render target is set back to the back buffer before FullBright's texture is read
			// for bloom and for the final full-screen draw.
			this.ScreenManager.GraphicsDevice.SetRenderTarget(0, null);
			this.ScreenManager.Bloom.DrawFullbright(gameTime, this.FullBright.GetTexture());
			this.ScreenManager.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
			spriteBatch.Draw(this.FullBright.GetTexture(), Vector2.Zero, Color.White);
			this.ScreenManager.SpriteBatch.End();
		}
	}
}
