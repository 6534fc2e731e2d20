using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Holds the message after the usage prompt has been appended, so measuring and drawing
        /// both include the prompt lines.
        /// </summary>
        string message;
        string title;
        Texture2D gradientTexture;
        bool includeUsageText;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Passes the text as the title with an empty message, so the single string is drawn in the
        /// larger title font.
        /// </summary>
        public MessageBoxScreen(string message)
            : this("", true, message)
        { }

        /// <summary>
        /// No title is drawn, but the title height is still measured and added to the message
        /// offset in Draw.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
            : this(message, includeUsageText, "")
        { }

        /// <summary>
        /// Constructor optionally appends the "ENTER = OK, ESC = CANCEL"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText, string title)
        {
            this.includeUsageText = includeUsageText;
            // The prompt is appended here rather than at draw time, so the measured text size
            // already covers it.
            if (includeUsageText) 
                this.message = message + "\n ENTER = OK        ESC = CANCEL";
            else
                this.message = message;

            this.title = title;

            // Being a popup keeps the screens below drawn, which is why Draw only darkens them
            // instead of clearing.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // The game-wide ContentManager is used so the gradient outlives this screen and is
            // shared with other message boxes.
            Microsoft.Xna.Framework.Content.ContentManager content = ScreenManager.Game.Content;

            gradientTexture = content.Load<Texture2D>("gradient");
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // Handlers run before the screen exits, so a handler that adds a new screen puts
                // it above this one.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            SpriteBatch b = ScreenManager.SpriteBatch;

            SpriteFont font = ScreenManager.fontsmall;
            SpriteFont font2 = ScreenManager.Font;

            // Multiplying by two thirds keeps the screens beneath visible, for example alpha 255
            // fades them only to 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // With an empty title the box is sized from the message alone.
            if (title != "")
            {
                // The title sits above the message, so its height is added to the box and its
                // width widens the box when it is the wider line.
                textSize.Y = textSize.Y + font2.MeasureString(title).Y;
                if (textSize.X < font2.MeasureString(title).X)
                    textSize.X = font2.MeasureString(title).X;
            }

            // The box is centered on the combined title and message size, not on the message
            // alone.
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;

            // For a 400 by 100 block the rectangle grows to 464 by 132, starting 32 left of and 16
            // above the text.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);
            Color color = new Color(255, 255, 255, TransitionAlpha);

            // Draw the background rectangle.
            b.Begin();
            b.Draw(gradientTexture, backgroundRectangle, color);
            // The title is centered horizontally on the screen, not on the box, so both line up
            // only while the viewport is the full screen.
            b.DrawString(font2, title, new Vector2(ScreenManager.ScreenCenter.X - font2.MeasureString(title).X / 2, textPosition.Y - vPad+ 1),color); 
            // The message is pushed down by the title height; with an empty title this offset is
            // the font measure of an empty string.
            b.DrawString(font, message, textPosition + new Vector2(0f, font2.MeasureString(title).Y),color);
            b.End();
        }


        #endregion
    }
}
