// Replacement for ProjectMercury (written from the game's callers): the renderer, which draws each
// emitter's live particles with the XNA stand-in's SpriteBatch.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        public abstract void LoadContent(ContentManager content);

        public abstract void RenderEffect(ParticleEffect effect, ref Matrix transform);
    }

    /// <summary>
    /// Draws each particle as the emitter's texture centred on the particle, tinted by its colour
    /// and opacity, scaled to its size in pixels, with the emitter's blend mode.
    /// </summary>
    public class SpriteBatchRenderer : Renderer
    {
        private SpriteBatch spriteBatch;

        public override void LoadContent(ContentManager content)
        {
            spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        public override void RenderEffect(ParticleEffect effect, ref Matrix transform)
        {
            foreach (Emitter emitter in effect)
            {
                Texture2D texture = emitter.ParticleTexture;
                if (emitter.ActiveParticlesCount == 0 || texture == null)
                    continue;

                Vector2 origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
                spriteBatch.Begin(emitter.BlendMode, SpriteSortMode.Deferred, SaveStateMode.None, transform);
                for (int i = 0; i < emitter.ActiveParticlesCount; i++)
                {
                    Particle particle = emitter.Particles[i];
                    Color colour = new Color(new Vector4(particle.Colour, particle.Opacity));
                    spriteBatch.Draw(texture, particle.Position, null, colour, particle.Rotation, origin,
                                     particle.Scale / texture.Width, SpriteEffects.None, 0f);
                }
                spriteBatch.End();
            }
        }
    }
}
