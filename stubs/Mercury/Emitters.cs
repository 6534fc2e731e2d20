// Replacement for ProjectMercury (written from the game's callers): the emitters. A plain Emitter
// releases from a point in every direction, a ConeEmitter within a cone, a LineEmitter along a line.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;

namespace ProjectMercury.Emitters
{
    /// <summary>
    /// Releases ReleaseQuantity particles per Trigger, at most Budget alive at once, each living
    /// Term seconds. ReleaseScale is the particle's size in pixels.
    /// </summary>
    [XmlInclude(typeof(ConeEmitter))]
    [XmlInclude(typeof(LineEmitter))]
    public class Emitter
    {
        protected static readonly Random Random = new Random();

        public string Name;
        public int Budget = 100;
        public float Term = 1f;
        public int ReleaseQuantity = 10;
        public float ReleaseSpeed = 50f;
        public float ReleaseSpeedVariation;
        public Vector3 ReleaseColour = Vector3.One;
        public float ReleaseOpacity = 1f;
        public float ReleaseScale = 8f;
        public float ReleaseRotation;
        public Vector2 TriggerOffset;
        public string ParticleTextureAssetName = "particle";
        public SpriteBlendMode BlendMode = SpriteBlendMode.Additive;
        public List<Modifier> Modifiers = new List<Modifier>();

        [XmlIgnore]
        public Texture2D ParticleTexture;
        [XmlIgnore]
        public Particle[] Particles = new Particle[0];
        [XmlIgnore]
        public int ActiveParticlesCount;
        /// <summary>The emitter's clock: the sum of the update steps, in seconds.</summary>
        [XmlIgnore]
        public float TotalSeconds;

        public void LoadContent(ContentManager content)
        {
            ParticleTexture = content.Load<Texture2D>(ParticleTextureAssetName);
        }

        public void Initialise()
        {
            Particles = new Particle[Budget];
            for (int i = 0; i < Budget; i++)
                Particles[i] = new Particle();
            ActiveParticlesCount = 0;
        }

        public void Trigger(Vector2 position)
        {
            for (int n = 0; n < ReleaseQuantity && ActiveParticlesCount < Particles.Length; n++)
            {
                Vector2 offset, direction;
                GenerateOffsetAndDirection(out offset, out direction);
                float speed = ReleaseSpeed + ReleaseSpeedVariation * (2f * (float)Random.NextDouble() - 1f);

                Particle particle = Particles[ActiveParticlesCount++];
                particle.Position = position + TriggerOffset + offset;
                particle.Velocity = direction * speed;
                particle.Inception = TotalSeconds;
                particle.Age = 0f;
                particle.Colour = ReleaseColour;
                particle.Opacity = ReleaseOpacity;
                particle.Scale = ReleaseScale;
                particle.Rotation = ReleaseRotation;
            }
        }

        /// <summary>
        /// Ages and moves the live particles and runs the modifiers on them. A dead particle is
        /// swapped with the last live one, so the live ones stay at the front of Particles.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            TotalSeconds += deltaSeconds;
            int i = 0;
            while (i < ActiveParticlesCount)
            {
                Particle particle = Particles[i];
                particle.Age = (TotalSeconds - particle.Inception) / Term;
                if (particle.Age >= 1f)
                {
                    ActiveParticlesCount--;
                    Particles[i] = Particles[ActiveParticlesCount];
                    Particles[ActiveParticlesCount] = particle;
                    continue;
                }
                particle.Position += particle.Velocity * deltaSeconds;
                foreach (Modifier modifier in Modifiers)
                    modifier.Process(deltaSeconds, particle);
                i++;
            }
        }

        /// <summary>Where a new particle starts, relative to the trigger point, and which way it goes.</summary>
        protected virtual void GenerateOffsetAndDirection(out Vector2 offset, out Vector2 direction)
        {
            offset = Vector2.Zero;
            direction = Unit((float)Random.NextDouble() * MathHelper.TwoPi);
        }

        protected static Vector2 Unit(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }

    /// <summary>Releases from a point, in directions within ConeAngle (radians) around Direction.</summary>
    public class ConeEmitter : Emitter
    {
        public float Direction;
        public float ConeAngle = 0.5f;

        protected override void GenerateOffsetAndDirection(out Vector2 offset, out Vector2 direction)
        {
            offset = Vector2.Zero;
            direction = Unit(Direction + ((float)Random.NextDouble() - 0.5f) * ConeAngle);
        }
    }

    /// <summary>
    /// Releases along a line of Length centred on the trigger point, at Angle; particles go off at
    /// right angles to it, to either side.
    /// </summary>
    public class LineEmitter : Emitter
    {
        public float Angle;
        public float Length = 100f;

        protected override void GenerateOffsetAndDirection(out Vector2 offset, out Vector2 direction)
        {
            offset = Unit(Angle) * (((float)Random.NextDouble() - 0.5f) * Length);
            direction = Unit(Angle + (Random.Next(2) == 0 ? MathHelper.PiOver2 : -MathHelper.PiOver2));
        }
    }
}
