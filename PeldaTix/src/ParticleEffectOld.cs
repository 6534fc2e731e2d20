/*
 * Describes a serializable particle effect: a texture name and colour, minimum and maximum bounds
 * for speed, lifetime, scale and particle count, a gravity flag, light settings and a direction
 * angle. As a plain struct, it has no behaviour of its own.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PeldaTix
{
    [Serializable]
    public struct ParticleEffectOld
    {
        public string texture;
        public Vector4 color;

        public int minInitialSpeed;
        public int maxInitialSpeed;
        public float minLifetime;
        public float maxLifetime;
        public float minScale;
        public float maxScale;

        public int minNumParticles;
        public int maxNumParticles;

        public bool Gravity;

        public int lightSize;
        public int lightShrinkRate;
        public Vector4 lightColor;
        public bool inBackground;

        public float DirectionAngle;
    }
}
