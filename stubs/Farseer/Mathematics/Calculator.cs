// Replacement for Farseer Physics 2.x (written from the game's callers): the small 2D vector
// helpers the rest of the replacement uses.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Mathematics
{
    internal static class Calculator
    {
        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        /// <summary>The z of the cross product of two plane vectors.</summary>
        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>The velocity of a point at offset r on a body turning at w rad/s.</summary>
        public static Vector2 Cross(float w, Vector2 r)
        {
            return new Vector2(-w * r.Y, w * r.X);
        }

        /// <summary>Turns v by angle radians, as Matrix.CreateRotationZ does.</summary>
        public static Vector2 Rotate(Vector2 v, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }

        /// <summary>The outward unit normal of the edge from a to b of a polygon wound as Geom keeps it.</summary>
        public static Vector2 EdgeNormal(Vector2 a, Vector2 b)
        {
            Vector2 normal = new Vector2(b.Y - a.Y, a.X - b.X);
            normal.Normalize();
            return normal;
        }
    }
}
