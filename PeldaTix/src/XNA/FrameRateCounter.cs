using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.XNA
{
    /// <summary>
    /// Counts the frames drawn in each second and shows the last full second's figure in the
    /// top-left corner. It starts disabled; ScreenManager enables it in developer mode. While
    /// disabled it neither counts nor draws.
    /// </summary>
    public class FrameRateCounter : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        SpriteFont font;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Game game)
            : base(game)
        {
            Enabled = false;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts\\F16");
        }

        public override void Update(GameTime gameTime)
        {
            // Real time, so a slow frame that the fixed time step catches up on with several
            // updates still counts as one drawn frame.
            elapsedTime += gameTime.ElapsedRealTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            frameCounter++;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, "FPS: " + frameRate.ToString(), new Vector2(10, 10), Color.White);
            spriteBatch.End();
        }
    }
}
