/*
 * Simple particle with Euler motion over a fixed lifetime. Initialize resets every field so one
 * instance can be reused; Update moves the particle and advances its age, and Draw fades and grows
 * it by the fraction of its lifetime that has passed. Its texture and origin come from the
 * ParticleTypeOld given to Initialize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PeldaTix.XNA
{
    public class ParticleOld
    {
        private Engine engine;

        public bool Gravity;

        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        public Color color;

        public float Lifetime;
        public float TimeSinceStart;

        public float Scale;
        public float fixedRotation;
        public float Rotation;
        public float RotationSpeed;

        /// <summary>
        /// Active turns false once age reaches Lifetime; Update keeps moving the particle whether
        /// it is active or not.
        /// </summary>
        public bool Active { get { return TimeSinceStart < Lifetime; } }

        public ParticleTypeOld ParticleType;

        public void Initialize(ParticleTypeOld ParticleType, Engine engine, Vector2 position, Vector2 velocity, Vector2 acceleration,
                               float lifetime, float scale, float rotationSpeed, Color color, bool Gravity, float fixedRotation)
        {
            this.ParticleType = ParticleType;
            this.engine = engine;
            // set values passed in
            this.Position = position;
            this.Velocity = velocity;
            this.Acceleration = acceleration;
            this.Lifetime = lifetime;
            this.Scale = scale;
            this.RotationSpeed = rotationSpeed;
            this.color = color;
            this.TimeSinceStart = 0.0f;
            this.Gravity = Gravity;
            this.fixedRotation = fixedRotation;
            // A fixedRotation of 0 means a random start angle that spins at RotationSpeed; any
            // other value locks the angle, and Update then skips the spin.
            if (fixedRotation == 0)
            {
                this.Rotation = Engine.RandomBetween(0, MathHelper.TwoPi);
            }
            else
            {
                this.Rotation = fixedRotation;
            }
        }

        public void Update(float dt)
        {
            if (Gravity)
            {
                // Gravity/50 is added to Acceleration on every call with Gravity on, so the
                // acceleration itself keeps growing over the particle's life.
                this.Acceleration += engine.Physics.Gravity / 50f;
            }
            // simple euler
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            if (fixedRotation == 0)
            {
                Rotation += RotationSpeed * dt;
            }
            TimeSinceStart += dt;
        }

        public void Draw(GameTime gameTime, SpriteBatch GameSpiteBatch)
        {
            float normalizedLifetime = TimeSinceStart / Lifetime;
            // we want particles to fade in and fade out
            float alpha = 4.0f * normalizedLifetime * (1.0f - normalizedLifetime);

            Color color = new Color(new Vector4(this.color.ToVector3(), alpha));

            // particles are smaller when they are born and increase toward the end
            float scale = Scale * (0.75f + 0.25f * normalizedLifetime);
            GameSpiteBatch.Draw(ParticleType.texture, Position, null, color, Rotation, ParticleType.origin, scale, SpriteEffects.None, 0);
        }
    }
}
