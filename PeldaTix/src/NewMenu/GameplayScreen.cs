using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PeldaTix.NewMenu;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// This screen implements the actual game logic. It is just a
    /// placeholder to get the idea across: you'll probably want to
    /// put some more interesting gameplay in here!
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Network session object used for multiplayer, or null for single player.
        /// </summary>
        NetworkSession networkSession;

        /// <summary>
        /// Whether this screen is active and ready to process input.
        /// This differs from the ScreenState when multiple gameplay screens
        /// are stacked on top of each other.
        /// </summary>
        bool IsActive
        {
            get
            {
                // In a network session the game must keep running while a pause menu covers it, so
                // only exiting stops it; in single player the base screen state decides.
                if (networkSession == null)
                    return base.IsActive;
                else
                    return !IsExiting;
            }
        }

        ContentManager content;
        SpriteFont gameFont;

        Vector2 playerPosition = new Vector2(100, 100);
        Vector2 enemyPosition = new Vector2(100, 100);

        Random random = new Random();

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;

            // The transition times are longer on, at 1.5 seconds, than off, at 0.5 seconds, so the
            // screen fades in slowly and leaves quickly.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created only on the first load, and this screen owns it, so
            // UnloadContent releases only this screen's assets.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");

            // A real game would probably have more content than this sample, so
            // it would take longer to load. We simulate that by delaying for a
            // while, giving you a chance to admire the beautiful loading screen.
            Thread.Sleep(1000);

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }



        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Move ourselves around in cool patterns.
            if (IsActive)
            {
                // Each update adds a random jitter of up to ±5 pixels per axis. It then moves 5%
                // of the remaining distance toward (200, 200). For example, from (100, 100) with
                // no jitter the enemy goes to (105, 105).
                enemyPosition.X += (float)(random.NextDouble() - 0.5) * 10;
                enemyPosition.Y += (float)(random.NextDouble() - 0.5) * 10;
                Vector2 target = new Vector2(200, 200);
                enemyPosition = Vector2.Lerp(enemyPosition, target, 0.05f);
            }
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for all active players.
            if (ControllingPlayer.HasValue)
            {
                HandlePlayerInput(input, ControllingPlayer.Value);
            }
            else if (networkSession != null)
            {
                // If we are hosting a network session, we should pause the game
                // if the user presses pause on any of their local players.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

                    // A false result means pause was pressed or a pad was unplugged, and it stops
                    // the loop over the remaining local gamers.
                    if (!HandlePlayerInput(input, playerIndex))
                        break;
                }
            }
        }


        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            KeyboardState keyboardState = input.CurrentKeyboardState;
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // A pad counts as disconnected only if it was connected before, so a pad that was
            // never plugged in does not trigger this.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            // On pause or disconnect the method returns without moving the player.
            if (input.IsPauseGame(playerIndex) || gamePadDisconnected)
            {
                return false;
            }

            Vector2 direction = Vector2.Zero;

            if (keyboardState.IsKeyDown(Keys.Left))
                direction.X--;

            if (keyboardState.IsKeyDown(Keys.Right))
                direction.X++;

            if (keyboardState.IsKeyDown(Keys.Up))
                direction.Y--;

            if (keyboardState.IsKeyDown(Keys.Down))
                direction.Y++;

            Vector2 thumbstick = gamePadState.ThumbSticks.Left;

            direction.X += thumbstick.X;
            // Thumbstick Y is positive upward while screen Y grows downward, so it is subtracted.
            direction.Y -= thumbstick.Y;

            // Clamping the length to 1 keeps diagonals, of length √2 ≈ 1.41, from moving faster.
            // Smaller analog input still gives partial speed.
            if (direction.Length() > 1)
                direction.Normalize();

            // The player moves at most 2 pixels per update.
            playerPosition += direction * 2;

            return true;
        }


        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // This game has a blue background. Why? Because!
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            // Our player and enemy are both actually just text strings.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            spriteBatch.DrawString(gameFont, "// TODO", playerPosition, Color.Green);

            spriteBatch.DrawString(gameFont, "Insert Gameplay Here",
                                   enemyPosition, Color.DarkRed);

            // The player count is drawn only in a network session.
            if (networkSession != null)
            {
                string message = "Players: " + networkSession.AllGamers.Count;
                Vector2 messagePosition = new Vector2(100, 480);

                spriteBatch.DrawString(gameFont, message, messagePosition, Color.White);
            }

            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }


        #endregion
    }
}
