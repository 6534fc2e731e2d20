/*
 * Shows a two-gamepad lobby. HandleInput records whether pads one and two are connected and fills
 * in default gamertags, and Draw lays out one column per pad under a count of ready players, at
 * full strength when connected and dimmed when not. Cancel fades this screen out over one second
 * and brings back MainMenuScreen.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using PeldaTix;

namespace PeldaTix.NewMenu
{
    class SplitScreen : GameScreen
    {
        private bool Player1Connected;
        private bool Player2Connected;
        public string gamertag1 = "";
        public string gamertag2 = "";
        public SplitScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(1);

        }
        PlayerIndex Selector;
        public override void HandleInput(InputState input)
        {
            // Sampled on every input pass, so Draw shows the latest connection state. Only the
            // first two pad slots are checked.
            Player1Connected = input.CurrentGamePadStates[0].IsConnected;
            Player2Connected = input.CurrentGamePadStates[1].IsConnected;

            // Empty tags fall back to fixed names, and any tag set from outside is kept.
            if (gamertag1 == "") { gamertag1 = "Player1"; }
            if (gamertag2 == "") { gamertag2 = "Player2"; }
            if (input.IsMenuCancel(null, out Selector))
            {
                ExitScreen();
                ScreenManager.AddScreen(new MainMenuScreen(ScreenManager), null);
                // Returning skips the select check below once the screen has begun exiting.
                return;
            }
            input.IsMenuSelect(null, out Selector);
        }
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Counts 0, 1 or 2 connected pads for the heading; for example, only pad 1 connected
            // gives "1 Players Ready".
            int intconnectedplayers = 0;
            if (Player1Connected == true) { intconnectedplayers++; }
            if (Player2Connected == true) { intconnectedplayers++; }
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, intconnectedplayers.ToString() + " Players Ready", new Vector2(500, 200), new Color(Color.White, TransitionAlpha));
            // Columns start at x 460 and 738. Each draws a selection panel, the player sprite 40
            // pixels right and 100 down from it, and a caption at y 481.
            if (Player1Connected == true)
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.playerselect, new Vector2(460, 238), new Color(Color.White, TransitionAlpha));
                // Yellow marks pad 1 and red marks pad 2.
                ScreenManager.SpriteBatch.Draw(ScreenManager.player, new Vector2(500, 338), new Color(Color.Yellow, TransitionAlpha));
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, gamertag1 + " Connected", new Vector2(460, 481), new Color(Color.White, TransitionAlpha));
            }
            else
            {
                // Math.Min caps alpha at 40, so unconnected slots stay faint at full fade but
                // still fade with the screen when TransitionAlpha is lower; for example, 255 gives
                // 40 and 10 gives 10.
                ScreenManager.SpriteBatch.Draw(ScreenManager.playerselect, new Vector2(460, 238), new Color(Color.White, (byte)Math.Min(TransitionAlpha, (byte)40)));
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, "Gamepad 1 -\n Unconnected", new Vector2(460, 481), new Color(Color.White, (byte)Math.Min(TransitionAlpha, (byte)40)));
            }

            if (Player2Connected == true)
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.playerselect, new Vector2(738, 238), new Color(Color.White, TransitionAlpha));
                ScreenManager.SpriteBatch.Draw(ScreenManager.player, new Vector2(778, 338), new Color(Color.Red, TransitionAlpha));
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, gamertag2 + " Connected", new Vector2(738, 481), new Color(Color.White, TransitionAlpha));
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(ScreenManager.playerselect, new Vector2(738, 238), new Color(Color.White, (byte)Math.Min(TransitionAlpha, (byte)40)));
                ScreenManager.SpriteBatch.DrawString(ScreenManager.fontsmall, "Gamepad 2 \n Unconnected", new Vector2(738, 481), new Color(Color.White, (byte)Math.Min(TransitionAlpha, (byte)40)));
            }

            base.Draw(gameTime);
            ScreenManager.SpriteBatch.End();
        }
    }
}
