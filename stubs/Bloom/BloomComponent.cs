// Stand-in for the bloom post-process component: BloomPostprocess.BloomComponent with the members
// the game uses. No bloom is done; DrawFullbright and DrawFullbrightScreen copy the scene into
// finalTarget unchanged, so that whatever draws finalTarget shows the scene.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>The settings the game sets each frame; BlurAmount changes nothing here.</summary>
    public class BloomSettings
    {
        public float BlurAmount = 4f;
    }

    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings settings2 = new BloomSettings();
        public RenderTarget2D finalTarget;

        private SpriteBatch spriteBatch;
        private ResolveTexture2D backBufferCopy;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        /// <summary>Makes finalTarget (and the back buffer copy) the size of the back buffer.</summary>
        protected override void LoadContent()
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            spriteBatch = new SpriteBatch(GraphicsDevice);
            finalTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color);
            backBufferCopy = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color);
        }

        /// <summary>Called after the back buffer changes size.</summary>
        public void ReloadContent()
        {
            LoadContent();
        }

        /// <summary>Copies the given scene into finalTarget.</summary>
        public void DrawFullbright(GameTime gameTime, Texture2D scene)
        {
            CopyToFinalTarget(scene);
        }

        /// <summary>Copies what has been drawn on the back buffer into finalTarget.</summary>
        public void DrawFullbrightScreen(GameTime gameTime)
        {
            GraphicsDevice.ResolveBackBuffer(backBufferCopy);
            CopyToFinalTarget(backBufferCopy);
        }

        private void CopyToFinalTarget(Texture2D scene)
        {
            GraphicsDevice.SetRenderTarget(0, finalTarget);
            GraphicsDevice.Clear(Color.TransparentBlack);
            spriteBatch.Begin(SpriteBlendMode.None);
            spriteBatch.Draw(scene, Vector2.Zero, Color.White);
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(0, null);
        }
    }
}
