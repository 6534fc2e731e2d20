/*
 * Provides a short-lived light that is static, ignores collisions and gravity, and draws itself
 * centered on its body unless disabled. Think shrinks both sides by a fixed amount on each call
 * and queues the light for removal once either side is small.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace PeldaTix.Capsized.Entities
{
    //A plain light which shrinks every think and is removed once it gets small.
    public class Light : Entity
    {
        public bool disabled = false;

        /// <summary>
        /// Amount subtracted from both width and height on every think.
        /// </summary>
        float shrink;

        public Light(Engine engine, Vector2 Position, float width, float height, float shrink, Color color)
        {
            this.engine = engine;
            StartPosition = Position;
            Classname = "Light";

            DefaultTextureName = "light";
            MainTexture = engine.LightTexture;

            IsStatic = true;
            IgnoreCollisions = true;
            IgnoreGravity = true;

            islight = true;
            this.width = width;
            this.height = height;
            this.shrink = shrink;
            this.Color = color;

            nodraw = true;
            mass = 1;
        }

        public override void Think()
        {


            height -= shrink;
            width -= shrink;
            // Removal happens once either side reaches 5 or less; a width of 40 with a shrink of 5
            // gets there on the seventh think.
            if (width <= 5 || height <= 5)
            {
                engine.EntitiesToRemove.Add(this);
            }
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            if (!disabled)
            {
                // With a destination rectangle, an origin at the texture's center places the light
                // centered on DrawPosition and rotates it about that point.
                SpriteBatch.Draw(MainTexture, new Rectangle((int)Body.DrawPosition.X,
                    (int)Body.DrawPosition.Y, (int)width, (int)height), null, Color,
                    Body.DrawRotation, new Vector2(MainTexture.Width / 2, MainTexture.Height / 2), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            }
        }

        public bool OnCollide(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Every contact passed here is reported as no collision.
            return false;
        }
    }
}
