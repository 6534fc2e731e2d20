using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// A popup screen used to choose the game difficulty.
    /// </summary>
    class DiffScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Popup with three side-by-side hit areas; selected is 0 when none is chosen, otherwise 1
        /// to 3 for easy to hard.
        /// </summary>
        Texture2D selectTexture;
        Texture2D mainTexture;

        int selected;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        Rectangle Easy;
        Rectangle Medium;
        Rectangle Hard;

        #endregion

        #region Initialization

        public DiffScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            // Opens with medium highlighted.
            selected = 2;
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent DiffScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            mainTexture = content.Load<Texture2D>("Menu\\difficulty-none");
            selectTexture = content.Load<Texture2D>("Menu\\select_tall");

            // Each area is a third of the texture wide. Hard is half the width wide, so it extends
            // past the texture's right edge.
            Easy = new Rectangle((int)ScreenManager.ScreenCenter.X - mainTexture.Width/2,
                (int)ScreenManager.ScreenCenter.Y - mainTexture.Height / 2, mainTexture.Width / 3, mainTexture.Height);

            Medium = new Rectangle((int)ScreenManager.ScreenCenter.X - mainTexture.Width / 2 + (mainTexture.Width / 3),
                (int)ScreenManager.ScreenCenter.Y - mainTexture.Height / 2, mainTexture.Width / 3, mainTexture.Height);

            Hard = new Rectangle((int)ScreenManager.ScreenCenter.X + mainTexture.Width / 2 - (mainTexture.Width / 3),
                (int)ScreenManager.ScreenCenter.Y - mainTexture.Height / 2, mainTexture.Width / 2, mainTexture.Height);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the difficulty choice.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // With the mouse, hovering decides the choice and leaving all three areas clears it;
            // keys and pads move it left and right with wrapping between 1 and 3.
            if (input.UsingMouse == true)
            {
                if (Easy.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y))
                {
                    selected = 1;
                }
                else if (Medium.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y))
                {
                    selected = 2;
                }
                else if (Hard.Contains((int)ScreenManager.MousePosition.X, (int)ScreenManager.MousePosition.Y))
                {
                    selected = 3;
                }
                else
                {
                    selected = 0;
                }
            }
            else
            {
                // Switching from the mouse with nothing highlighted starts at easy.
                if (selected == 0) 
                {
                    selected = 1;
                }

                if (input.IsMenuLeft(ControllingPlayer))
                {
                    selected--;
                    if (selected == 0)
                    {
                        selected = 3;
                    }
                }
                else if (input.IsMenuRight(ControllingPlayer))
                {
                    selected++;
                    if (selected == 4)
                    {
                        selected = 1;
                    }
                }
            }
            

            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the screen.

                if (selected == 0) return;
                // The difficulty is saved only when someone subscribes to Accepted, but the screen
                // always closes on select.
                if (Accepted != null)
                {
                    ScreenManager.LoadSaveConfig.GameCfg.GameDifficulty = selected;

                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                }
                ExitScreen();
            }
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the screen.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        #endregion
       
        #region Draw

        /// <summary>
        /// Draws the difficulty screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            spriteBatch.Begin();
            spriteBatch.Draw(mainTexture, (ScreenManager.ScreenCenter - new Vector2(mainTexture.Width/2, mainTexture.Height/2)),
                new Color(Color.White, TransitionAlpha));

            if (selected == 1)
            {
                spriteBatch.Draw(selectTexture, new Vector2(Easy.X + 30, Easy.Y + 80), new Color(Color.White, TransitionAlpha));
            }
            else if (selected == 2)
            {
                // Highlight positions are fixed pixel offsets from the easy area and do not scale
                // with the texture width.
                spriteBatch.Draw(selectTexture, new Vector2(Easy.X + 152, Easy.Y + 80), new Color(Color.White, TransitionAlpha));
            }
            else if (selected == 3)
            {
                spriteBatch.Draw(selectTexture, new Vector2(Easy.X + 275, Easy.Y + 80), new Color(Color.White, TransitionAlpha));
            }
            spriteBatch.End();
        }

        #endregion
    }
}
