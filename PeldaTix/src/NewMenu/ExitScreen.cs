using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.NewMenu;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Popup asking the user to confirm exiting. The user can pick yes or no,
    /// or cancel to back out of the screen.
    /// </summary>
    class ExitScreen : GameScreen
    {
        #region Fields

        Texture2D selectTexture;
        Texture2D mainTexture;

        /// <summary>
        /// 0 means nothing is selected, 1 means Yes and 2 means No.
        /// </summary>
        private int selected = 0;

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public ExitScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        #endregion

        #region Loading


        /// <summary>
        /// Load graphics content for the menu screen.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = this.ScreenManager.Game.Content;
            mainTexture = content.Load<Texture2D>("Menu\\exit-none");
            selectTexture = content.Load<Texture2D>("Menu\\select_tall");
            // Yes is the left half of the prompt texture and No is the right half. Both are
            // centered on screen and used for mouse hit testing. For example, a 600-wide texture
            // gives two halves of 300 each.
            Yes = new Rectangle((int)(ScreenManager.ScreenCenter.X - mainTexture.Width / 2), (int)(ScreenManager.ScreenCenter.Y - mainTexture.Height / 2), mainTexture.Width / 2, mainTexture.Height);
            No = new Rectangle((int)ScreenManager.ScreenCenter.X , (int)(ScreenManager.ScreenCenter.Y - mainTexture.Height / 2), mainTexture.Width / 2, mainTexture.Height);
        }



        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // The mouse selection follows the pointer every frame. Outside both halves it clears
            // to 0, and select then does nothing.
            if (input.UsingMouse)
            {
                if (Yes.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y))
                    selected = 1;
                else if (No.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y))
                    selected = 2;
                else
                    selected = 0;
            }
            else
            {
                // Without the mouse, Yes is selected by default, so select always picks an option.
                if (selected == 0)
                    selected = 1;
                // There are only two options, and left or right never wraps around.
                if (input.IsMenuLeft(ControllingPlayer))
                {
                    if (selected == 2)
                        selected = 1;
                }
                else if (input.IsMenuRight(ControllingPlayer))
                {
                    if (selected == 1)
                        selected = 2;
                }
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // the event handlers, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // With nothing selected this returns early, which also skips the cancel check for
                // this frame.
                if (selected == 0)
                    return;
                else if (selected == 1)
                {
                    if (Accepted != null)
                        Accepted(this, new PlayerIndexEventArgs(playerIndex));


                }
                else
                {
                    // Choosing No raises the same Cancelled event as backing out.
                    if (Cancelled != null)
                        Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                }

                // The screen closes after either choice.
                ExitScreen();
            }
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                ExitScreen();
            }
        }


        #endregion

        #region Draw

        /// <summary>
        /// These are set in LoadContent and stay empty rectangles before it runs.
        /// </summary>
        Rectangle Yes;
        Rectangle No;

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the prompt in the viewport.
            spriteBatch.Begin();

            spriteBatch.Draw(mainTexture, ScreenManager.ScreenCenter - new Vector2(mainTexture.Width / 2, mainTexture.Height / 2), new Color(Color.White, TransitionAlpha));
            // The highlight is drawn at fixed offsets from the Yes corner: 50 right for Yes, 240
            // right for No, and 80 down for both. These offsets match the prompt texture's layout.
            if (selected == 1)
            {
                spriteBatch.Draw(selectTexture, new Vector2(Yes.X + 50, Yes.Y + 80), new Color(Color.White, TransitionAlpha));
            }
            else if (selected == 2)
            {
                spriteBatch.Draw(selectTexture, new Vector2(Yes.X + 240, Yes.Y + 80), new Color(Color.White, TransitionAlpha));
            }

            spriteBatch.End();

        }


        #endregion
    }
}
