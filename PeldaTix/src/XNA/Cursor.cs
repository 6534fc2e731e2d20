using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PeldaTix.Debug.Drawing;

namespace PeldaTix.XNA
{
    /// <summary>
    /// Mouse cursor drawn as a trail of round nodes. The first node sits on the mouse and each
    /// later one closes half of its gap to the node before it every update, so the trail drags
    /// behind a moving mouse and gathers up when it stops. The colours are baked into the node
    /// texture when the component loads, so they must be set before it is added to the game.
    /// </summary>
    public class Cursor : DrawableGameComponent
    {
        public Color BorderColor = Color.Black;
        public Color FillColor = Color.White;

        SpriteBatch spriteBatch;
        Texture2D nodeTexture;
        Vector2[] nodes;

        const int radius = 8;

        public Cursor(Game game, int nodes)
            : base(game)
        {
            this.nodes = new Vector2[nodes];
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            nodeTexture = DrawingHelper.CreateCircleTexture(GraphicsDevice, radius, FillColor, BorderColor);
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            nodes[0] = new Vector2(mouse.X, mouse.Y);

            for (int i = 1; i < nodes.Length; i++)
            {
                nodes[i] += (nodes[i - 1] - nodes[i]) * 0.5f;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            // The tail is drawn first so the head ends up on top. Nodes shrink evenly from full
            // size at the mouse toward nothing at the end of the trail.
            for (int i = nodes.Length - 1; i >= 0; i--)
            {
                float scale = 1f - (float)i / nodes.Length;
                spriteBatch.Draw(nodeTexture, nodes[i], null, Color.White, 0f, new Vector2(radius, radius), scale, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
        }
    }
}
