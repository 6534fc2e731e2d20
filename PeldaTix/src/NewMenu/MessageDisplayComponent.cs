using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.NewMenu
{
    /// <summary>
    /// Shows queued notices one at a time at the top of the screen, each for a few seconds with a
    /// short fade in and out. It registers itself as the IMessageDisplay service, through which the
    /// loading screen's worker thread updates and draws it while a level loads, so the queue is
    /// locked on every access.
    /// </summary>
    class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        SpriteBatch spriteBatch;
        SpriteFont font;

        List<string> messages = new List<string>();

        // How long the message at the head of the queue has been on screen.
        TimeSpan currentMessageTime = TimeSpan.Zero;

        static readonly TimeSpan showTime = TimeSpan.FromSeconds(3);
        static readonly TimeSpan fadeTime = TimeSpan.FromSeconds(0.25);

        public MessageDisplayComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IMessageDisplay), this);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts\\F18");
        }

        /// <summary>
        /// Adds a message to the end of the queue. It is formatted with the parameters at once, as
        /// string.Format does.
        /// </summary>
        public void ShowMessage(string message, params object[] parameters)
        {
            string formattedMessage = string.Format(message, parameters);

            lock (messages)
            {
                messages.Add(formattedMessage);
            }
        }

        public override void Update(GameTime gameTime)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                    return;

                currentMessageTime += gameTime.ElapsedGameTime;

                // The next message starts only once the current one has had its full time.
                if (currentMessageTime >= showTime)
                {
                    messages.RemoveAt(0);
                    currentMessageTime = TimeSpan.Zero;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                    return;

                // Alpha rises over the first fadeTime and falls over the last, full in between.
                float fade = (float)Math.Min(currentMessageTime.TotalSeconds, (showTime - currentMessageTime).TotalSeconds);
                float alpha = MathHelper.Clamp(fade / (float)fadeTime.TotalSeconds, 0f, 1f);

                Vector2 textSize = font.MeasureString(messages[0]);
                Vector2 position = new Vector2((GraphicsDevice.Viewport.Width - textSize.X) / 2, 40);

                spriteBatch.Begin();
                spriteBatch.DrawString(font, messages[0], position, new Color(Color.White, (byte)(alpha * 255)));
                spriteBatch.End();
            }
        }
    }
}
