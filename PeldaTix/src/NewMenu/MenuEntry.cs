using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    class MenuEntry
    {
        #region Fields
        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        string text;       
        /// <summary>
        /// When set, this is the left-hand label and text becomes the value drawn to its right.
        /// </summary>
        string label;

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        float selectionFade;

        /// <summary>
        /// Volume entries draw value pips as a bar instead of a second text.
        /// </summary>
        bool volume;

        /// <summary>
        /// Number of pips drawn for a volume entry.
        /// </summary>
        public int value;

        public bool isSelected;

        public string Info;

        public Vector2 mouse_position;

        /// <summary>
        /// Fades the info line in and out in steps of 15; 255 is a multiple of 15, so it stops
        /// exactly at 0 or 255.
        /// </summary>
        public int info_alpha;

        public bool strike;

        public bool large;

        public int Spacing;

        public bool small;

        public int TextOffset;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        public float scale = 1;
        #region Initialization
        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;            
        }

        /// <summary>
        /// Note the argument order: the first argument is the label and the second is the value.
        /// </summary>
        public MenuEntry(string label, string text)
        {
            this.text = text;
            this.label = label;
        }

        public MenuEntry(string text, bool volume)
        {
            this.text = text;
            this.volume = volume;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Fade the selection effect and the info text in or out.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds *
                              4;

            if (isSelected)
            {
                if (info_alpha < 255)
                {
                    info_alpha += 15;
                }
                // selectionFade moves a quarter of its range per quarter second; with 0.25 s
                // elapsed per unit of 0.25, it reaches full in 0.25 s and is clamped to 0 to 1.
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            }
            else
            {
                if (info_alpha > 0)
                {
                    info_alpha -= 15;
                }

                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
            }
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
        {
            Color color = Color.White;

            this.isSelected = isSelected;

            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            ScreenManager ScreenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.menufont;
            if (large) { font = ScreenManager.menufont_large; }
            if (strike)
            {
                font = ScreenManager.menufont_large_strike;
                color.A = Math.Min(screen.TransitionAlpha, (byte)200);
            }

            // Draw text, centered on the middle of each line.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            // Stored so mouse hit-testing can use the left edge of the 300*scale wide row.
            mouse_position = new Vector2(position.X - GetWidth() / 2, position.Y);

            Vector2 selectedPosition;

            // Two-column and volume rows are aligned to the medium highlight's left edge, not to
            // the text width.
            if (label != null || volume)
            {
                selectedPosition = new Vector2(position.X - (ScreenManager.ingame_selectedmedium.Width / 2 * scale),
                    position.Y);
                position = selectedPosition;
                // Small rows move only the highlight down by 15; the text stays where it is.
                if (small) { selectedPosition.Y += 15; }
            }
            else if (large)
            {
                selectedPosition = new Vector2(position.X - (ScreenManager.ingame_selected.Width / 2 * scale),
                    position.Y);
                position.X -= font.MeasureString(text).X/2*scale;
                position.Y += 27*scale;
            }
            else
            {
                selectedPosition = new Vector2(position.X - (ScreenManager.ingame_selectedsmall.Width / 2 * scale),
                    position.Y);
                position.X -= font.MeasureString(text).X / 2 * scale;
                position.Y += 20*scale;
            }

            Vector2 barloc = position;
            barloc.Y += 10 * scale;

            if (volume == true)
            {
                if (isSelected)
                {
                    spriteBatch.Draw(ScreenManager.ingame_selectedmedium, position, null,
                        new Color(Color.White, screen.TransitionAlpha), 0, origin, scale, SpriteEffects.None, 0);
                }

                spriteBatch.DrawString(font, text, position + new Vector2(15, 20), color, 0,
                    origin, 1, SpriteEffects.None, 0);

                for (float i = 0; i < value; i++)
                {
                    // Pips start 165*scale right of the row and are 10*scale apart, e.g. at scale
                    // 1 the third pip sits at x+185.
                    barloc.X = 165 * scale + position.X + (i * (10 * scale));
                    spriteBatch.Draw(ScreenManager.ingame_pip, barloc, null, color, 0, origin,
                        scale, SpriteEffects.None, 0);
                }
            }
            else if (label != null)
            {
                if (isSelected)
                {
                    if (small)
                    {
                        spriteBatch.Draw(ScreenManager.ingame_selectedshort, selectedPosition, null,
                        new Color(Color.White, screen.TransitionAlpha), 0, origin, scale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(ScreenManager.ingame_selectedmedium, selectedPosition, null,
                        new Color(Color.White, screen.TransitionAlpha), 0, origin, scale, SpriteEffects.None, 0);
                    }

                }

                spriteBatch.DrawString(font, label, position + new Vector2(15, 20)*scale, color, 0,
                    origin, scale, SpriteEffects.None, 0);

                // Values longer than 7 characters drop to the small font so they fit in the right
                // column.
                if (text.Length > 7) 
                {
                    font = ScreenManager.fontsmall;
                }
                // TextOffset shifts only the value column.
                spriteBatch.DrawString(font, text, position + new Vector2(170 + TextOffset, 20)* scale, color, 0,
                    origin, scale, SpriteEffects.None, 0);
            }
            else
            {
                if (isSelected)
                {
                    if (large)
                    {
                        spriteBatch.Draw(ScreenManager.ingame_selected, selectedPosition, null,
                        new Color(Color.White, screen.TransitionAlpha), 0, origin, scale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(ScreenManager.ingame_selectedsmall, selectedPosition, null,
                        new Color(Color.White, screen.TransitionAlpha), 0, origin, scale, SpriteEffects.None, 0);
                    }
                    
                }

                spriteBatch.DrawString(font, text, position, color, 0,
                    origin, 1, SpriteEffects.None, 0);
            }

            // Info text is drawn centred 240 above screen centre; its alpha follows info_alpha, so
            // only the selected entry's text shows.
            if (Info != null)
            {
                spriteBatch.DrawString(ScreenManager.fontsmall, Info, 
                    ScreenManager.ScreenCenter + new Vector2(-ScreenManager.fontsmall.MeasureString(Info).X / 2, -240),
                    new Color(Color.White, Math.Min((byte)info_alpha, screen.TransitionAlpha)));
            }
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight()
        {
            // Small rows are a fixed 30 high whatever the scale.
            if (small)
            {
                return 30;
            }
            return (int)(60 * scale);
        }

        public virtual int GetWidth()
        {
            return (int)(300*scale);
        }

        #endregion
    }
}
